/*
 * A turn-start step of a hero action that only waits: Activate records a time 0.2 s ahead, and
 * IsEnd reports true once Time.time reaches it.
 */
using UnityEngine;

namespace HeroActPart
{
	//==============================================================================
	// 내용 : 턴 시작
	//==============================================================================
	public class TurnStart : Base
	{
		HeroAction	_parentAction = null;

		float			_endTime = 0f;

		//==============================     
		// 함수      : 생성자
		//==============================  
		public TurnStart(HeroAction parentAction)
		{
			_parentAction = parentAction;
		}
		
		//==============================     
		// 함수      : GetHeroActPartType
		//==============================  
		public override HeroActPartType GetHeroActPartType()
		{
			return HeroActPartType.TurnStart;
		}
		
		//==============================     
		// 함수      : Activate
		//==============================  
		public override void Activate()
		{
			base.Activate();
			
			// member
			_endTime = Time.time + 0.2f;
		}
		
		//==============================     
		// 함수      : Deactivate
		//==============================  
		public override void Deactivate()
		{
			base.Deactivate();
		}
		
		//==============================     
		// 함수      : IsEnd
		//==============================  
		public override bool IsEnd()
		{
			//////////////////////// base 필수
			bool verifyCondition = true;
			//////////////////////// base 필수
			
			Util.Assert(this.IsActive() == verifyCondition, string.Empty);
			
			// Uses >=, so a frame landing exactly 0.2 s after activation already ends the step.
			// The assert above requires the step to be active.
			if(Time.time >= _endTime)
			{
				return true;
			}
			
			return false;
		}
	}
}
