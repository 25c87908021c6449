/*
 * Loops forever. Each cycle draws an int in [randMin, randMax). Only when the draw equals randMin
 * does it play "Camp" on a random skeleton and wait for that clip's length; otherwise it waits
 * randDelay. It then restarts through Start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


	public class HeroAnimation : MonoBehaviour
    {
		public int randMin;
		public int random;
		public int randMax = 5;
		public float randDelay = 5.0f;
        public List<SkeletonAnimation> heroAni = new List<SkeletonAnimation>();

		// Use this for initialization
		void Start ()
		{
			StartCoroutine (Play ());
		}

		private IEnumerator Play ()
		{
			random = UnityEngine.Random.Range (randMin, randMax);

			// With randMin 0 and randMax 5 the draw is 0..4, so the animation fires about one
			// cycle in five.
			if (random == randMin && heroAni.Count > 0) {
				int randAni = UnityEngine.Random.Range (0, heroAni.Count);
				Ani.Play (heroAni[randAni], "Camp", "Idle");
				float dur = Ani.GetDur (heroAni[randAni], "Camp");

				yield return new WaitForSeconds (dur);
				Start ();
			} else {
				yield return new WaitForSeconds (randDelay);
				Start ();
			}
		}
}
