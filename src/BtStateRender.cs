/*
 * Swaps a skeleton object's renderer onto one of three effect materials (gold, stone, grey) and
 * keeps each swapped object in a per-effect list so it can be tinted or restored later. Init must
 * run first to build the materials. The Add methods move the object's textures and render queue
 * onto the effect material. SetColor looks the object up across the lists, and the Release methods
 * destroy the renderer's material and call SkeletonComponent.ReflashMaterial. Uninit destroys the
 * three materials and empties the lists.
 */
using UnityEngine;
using System.Collections.Generic;

public class BtStateRender
{	
	Material _goldSklMaterial ;
	Material _stoneSklMaterial ;
	Material _greySklMaterial ;
	List<GameObject> _renderGoldObject = new List<GameObject> () ;
	List<GameObject> _renderStoneObject = new List<GameObject> () ;
	List<GameObject> _renderGreyObject = new List<GameObject> () ;
	/// <summary>
	/// Base gold tint: 62/255 is about 0.243 per channel, with alpha 1; SetColor multiplies caller
	/// colors by it rather than replacing it.
	/// </summary>
	Color _goldSumColor = new Color( 62f/255, 62f/255, 62f/255 );
	
	public void Init() 
	{
		_goldSklMaterial = new Material( Shader.Find("Spine/Mobile SkeletonGold") ) ;
		_goldSklMaterial.SetColor( "_Color", _goldSumColor ) ;
		// Gold and stone get an extra texture from the resource bundle in _SubTex; the grey
		// material gets none.
		_goldSklMaterial.SetTexture( "_SubTex", ResourcesBundle.Load( "Shaders/gold", typeof(Texture) ) as Texture ) ;
		
		_stoneSklMaterial = new Material( Shader.Find("Spine/Mobile SkeletonStone") ) ;
		_stoneSklMaterial.SetTexture( "_SubTex", ResourcesBundle.Load( "Shaders/stone", typeof(Texture) ) as Texture ) ;
		
		_greySklMaterial = new Material( Shader.Find("Spine/Mobile SkeletonGrey") ) ;
	}
	
	/// <summary>
	/// The three Add methods differ only in material and list. An object already in this list
	/// returns at once, so a repeat call neither re-reads textures nor adds a second entry.
	/// </summary>
	public void AddGoldObject( GameObject obj )
	{ 
		for ( int i = 0 ; i < _renderGoldObject.Count ; ++i )
		{
			if( _renderGoldObject[i] == obj )
				return ;
		}
		
		obj.GetComponent<SkeletonComponent>().Update() ;
		obj.GetComponent<SkeletonComponent>().reflashmaterial = false ;
		// Render queue and both textures are read before the swap replaces the material they come
		// from; restoring the queue afterwards keeps the object's draw order.
		int rendQueue = obj.renderer.sharedMaterial.renderQueue ;
		
		Texture mainTex = obj.renderer.material.GetTexture( "_MainTex" ) ;
		Texture alphaTex = obj.renderer.material.GetTexture( "_AlphaTex" ) ;
		
		obj.renderer.material = _goldSklMaterial ;
		obj.renderer.material.SetTexture( "_MainTex", mainTex ) ;
		obj.renderer.material.SetTexture( "_AlphaTex", alphaTex ) ;
		obj.renderer.material.renderQueue = rendQueue ; 	
		_renderGoldObject.Add( obj ) ;
	}
	
	public void AddStoneObject( GameObject obj )
	{
		for ( int i = 0 ; i < _renderStoneObject.Count ; ++i )
		{
			if( _renderStoneObject[i] == obj )
				return ;
		}
		
		obj.GetComponent<SkeletonComponent>().Update() ;
		obj.GetComponent<SkeletonComponent>().reflashmaterial = false ;
		int rendQueue = obj.renderer.sharedMaterial.renderQueue ;
		
		Texture mainTex = obj.renderer.material.GetTexture( "_MainTex" ) ;
		Texture alphaTex = obj.renderer.material.GetTexture( "_AlphaTex" ) ;
		
		obj.renderer.material = _stoneSklMaterial ;
		obj.renderer.material.SetTexture( "_MainTex", mainTex ) ;
		obj.renderer.material.SetTexture( "_AlphaTex", alphaTex ) ;
		obj.renderer.material.renderQueue = rendQueue ; 	
		_renderStoneObject.Add( obj ) ;
	}
	
	public void AddGreyObject( GameObject obj )
	{
		for ( int i = 0 ; i < _renderGreyObject.Count ; ++i )
		{
			if( _renderGreyObject[i] == obj )
				return ;
		}
		
		obj.GetComponent<SkeletonComponent>().Update() ;
		obj.GetComponent<SkeletonComponent>().reflashmaterial = false ;
		int rendQueue = obj.renderer.sharedMaterial.renderQueue ;
		
		Texture mainTex = obj.renderer.material.GetTexture( "_MainTex" ) ;
		Texture alphaTex = obj.renderer.material.GetTexture( "_AlphaTex" ) ;
		
		obj.renderer.material = _greySklMaterial ;
		obj.renderer.material.SetTexture( "_MainTex", mainTex ) ;
		obj.renderer.material.SetTexture( "_AlphaTex", alphaTex ) ;
		obj.renderer.material.renderQueue = rendQueue ; 	
		_renderGreyObject.Add( obj ) ;
	}
	
	public bool IsGoldObject( GameObject obj )
	{
		return _renderGoldObject.Contains( obj ) ;
	}
	
	public bool IsStoneObject( GameObject obj )
	{
		return _renderStoneObject.Contains( obj ) ;
	}
	
	public bool IsGreyObject( GameObject obj )
	{
		return _renderGreyObject.Contains( obj ) ;
	}
	
	/// <summary>
	/// Membership is not checked: the material is destroyed and ReflashMaterial is called even for
	/// an untracked object, and Remove then just returns false.
	/// </summary>
	public void ReleaseGoldObject( GameObject obj )
	{
		if( obj.renderer.material != null )
		{
			Object.Destroy( obj.renderer.material ) ;
		}
		
		obj.GetComponent<SkeletonComponent>().ReflashMaterial() ;
		_renderGoldObject.Remove( obj ) ;
	}
	
	public void ReleaseStoneObject( GameObject obj )
	{
		if( obj.renderer.material != null )
		{
			Object.Destroy( obj.renderer.material ) ;
		}
		
		obj.GetComponent<SkeletonComponent>().ReflashMaterial() ;
		_renderStoneObject.Remove( obj ) ;
	}
	
	public void ReleaseGreyObject( GameObject obj )
	{
		if( obj.renderer.material != null )
		{
			Object.Destroy( obj.renderer.material ) ;
		}
		
		obj.GetComponent<SkeletonComponent>().ReflashMaterial() ;
		_renderGreyObject.Remove( obj ) ;
	}

	public void LateUpdate() 
	{
	}

	/// <summary>
	/// Searches gold, then stone, then grey, and stops at the first match, so an object in several
	/// lists is tinted only through the first. Gold multiplies the tint by _goldSumColor: (1, 0.5,
	/// 0.5, 1) becomes about (0.243, 0.122, 0.122, 1). Stone and grey set the color as given.
	/// Returns false if obj is in no list.
	/// </summary>
	public bool SetColor( GameObject obj, Color color ) 
	{
		for ( int i = 0 ; i < _renderGoldObject.Count ; ++i )
		{
			if( _renderGoldObject[i] == obj )
			{
				if( _renderGoldObject[i].renderer.material != null )
					_renderGoldObject[i].renderer.material.SetColor( "_Color", _goldSumColor * color) ;
				
				return true ;
			}
		}
		
		for ( int i = 0 ; i < _renderStoneObject.Count ; ++i )
		{
			if( _renderStoneObject[i] == obj )
			{
				if( _renderStoneObject[i].renderer.material != null )
					_renderStoneObject[i].renderer.material.SetColor( "_Color", color ) ;
				return true ;
			}	
		}
		
		for ( int i = 0 ; i < _renderGreyObject.Count ; ++i )
		{
			if( _renderGreyObject[i] == obj )
			{
				if( _renderGreyObject[i].renderer.material != null )
					_renderGreyObject[i].renderer.material.SetColor( "_Color", color ) ;
				return true ;
			}	 
		}
		return false ;
	}
	
	/// <summary>
	/// The materials are destroyed with asset destruction allowed, and the lists are cleared
	/// without calling ReflashMaterial on tracked objects.
	/// </summary>
	public void Uninit() 
	{
		Object.DestroyImmediate( _goldSklMaterial, true ) ;
		_goldSklMaterial = null ;
		Object.DestroyImmediate( _stoneSklMaterial, true ) ;
		_stoneSklMaterial = null ;
		Object.DestroyImmediate( _greySklMaterial, true ) ;
		_greySklMaterial = null ;
		
		_renderGoldObject.Clear() ;
		_renderStoneObject.Clear() ;
		_renderGreyObject.Clear() ;
	}
}
