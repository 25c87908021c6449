/*
 * Models two time-limited shop offers. LimitedSaleData reads a sale window, a purchase count and
 * packages of CommonPrize rewards from XML, and it is open only between its start and end times.
 * LimitedSaleDataGechard reads an enable flag, an end time and exactly three packages from
 * attributes, and SendGechardInfo can request fresh data from the server. Both classes gate
 * availability on the same MapUtil.CheckClear(2,7,1) call. Both Package classes derive their
 * displayed price from the product mapped to their id: the store's localized price on iPhone, and
 * CashData.GetPriceStr elsewhere.
 */
using System;
using System.Collections.Generic;
using System.Xml;


public class LimitedSaleData
{
	/// <summary>
	/// IsAvailable compares these times against Util.GetUnixTimestampUtcNow(true).
	/// </summary>
	long	_start_date;
	long	_end_date;
	int		_cur_purchase_count;
	
	List< Package > _packageAiraList 	= new List<Package>();
	
	//---------------------------------
	// Prop
	//---------------------------------
	public long StartDate{
		get{ return _start_date;}
		set{ _start_date = value;}
	}	
	public long EndDate{
		get{ return _end_date;}
		set{ _end_date = value;}
	}
	public int CurPurchaseCount{
		get{ return _cur_purchase_count;}
		set{ _cur_purchase_count = value;}
	}	
	
	public int PackageCount{ get{ return _packageAiraList.Count; } }
	
	//---------------------------------
	// Class
	//---------------------------------
	public class Package
	{
		int			_id 	= -1;
		public int Id 
		{
			get { return _id; }
			set { _id = value; }
		}

		List< CommonPrize > _prizesList = new List< CommonPrize >();
		
		public void AddPrize( CommonPrize prize )
		{
			_prizesList.Add( prize );
		}
		
		public CommonPrize GetPrize( int index )
		{
			// The index is not checked; an out-of-range index throws ArgumentOutOfRangeException.
			return _prizesList[index];
		}
		
		public int PrizeCount
		{ get { return _prizesList.Count; } }		
		
		public string Price
		{
			get 
			{
				HtPID.Name product = HtPID.GetPackageIdProductName( _id );
				string currencyCode = HtPID.GetPInfo( product ).currencyCode;
					
				if ( BuildConfig._platform == BuildConfig.Platform.iPhone ) 
				return HtPID.GetPInfo( product ).localizedPrice;
				else
				return CashData.GetPriceStr( currencyCode, product.ToString() );
			}
		}		
	}
	
	//-------------------------------------
	// method	
	//-------------------------------------
	public void AddPackage(Package package)
	{
		_packageAiraList.Add(package);
	}	
	
	public Package GetPackageFromId( int id ) // 멤버변수 id에 pid(code)가 들어있다고 보고 id와 넘어온 pid(code)를 참고한다(앞으로 멤버변수를 바꾸면 해당 부분을 수정해줘야한다)
	{
		for( int i = 0; i < PackageCount; i ++ )
		{
			if(_packageAiraList[i].Id == id )
			{
				return _packageAiraList[i];
			}
		}
		return null;
	}
	
	public Package GetPackageFromIndex( int index )
	{
		if(index >= 0 && index < _packageAiraList.Count)
		{
			return _packageAiraList[index];
		}
		return null;
	}
	
	public Boolean IsAvailable()
	{
		Boolean IsAvailable = false;		
		
		// An opt-out in OptionConfig hides the sale before any other check runs.
		if( OptionConfig.GetRejectionLimitedSale() ) return false;
		
		Boolean isClear = MapUtil.CheckClear(2,7,1);

		if(isClear == false)
			return false;
		
		long curTime = Util.GetUnixTimestampUtcNow( true );
		
		// The start is inclusive and the end exclusive. With start 100 and end 200, times 100
		// through 199 return true, while 99 and 200 return false.
		if( curTime >= _start_date )
		{
			if( curTime < _end_date )
			{
				IsAvailable = true;
			}
			else 
			{
				IsAvailable = false;
			}			
		}
		
		return IsAvailable;
	}
		
	public void SetData( XmlNode limitedSaleNode)
	{
		// Dates are parsed as 32-bit ints before widening to long. Every attribute read here is
		// required, and a missing one throws.
		_start_date = Convert.ToInt32(limitedSaleNode.Attributes["start_date"].Value);
		_end_date = Convert.ToInt32(limitedSaleNode.Attributes["end_date"].Value);
		_cur_purchase_count = Convert.ToInt32(limitedSaleNode.Attributes["cur_purchase_count"].Value);
				
		// Packages are appended without clearing, so a second SetData call adds to the packages
		// already held.
		XmlNodeList packageTable = limitedSaleNode.SelectNodes("packages/package");
		
		foreach(XmlNode packageNode in packageTable)
		{	
			Package newPackage = new Package();
			
			newPackage.Id = Convert.ToInt32(packageNode.Attributes["id"].Value);
			
			XmlNodeList prizesTable = packageNode.SelectNodes("prizes/prize");
		 
			foreach(XmlNode prizesNode in prizesTable)
			{
				// Each prize node becomes a CommonPrize through its XML constructor.
				CommonPrize prize = new CommonPrize( prizesNode );
			
				newPackage.AddPrize( prize );				
			}
			
			_packageAiraList.Add(newPackage);
		}
	}	
}

public class LimitedSaleDataGechard
{
	Boolean _enable;
	long	_end_date;
	
	List< Package > _packageGechildList 	= new List<Package>();

//-----------------------------------
// protocol
//-----------------------------------	
	static public void SendGechardInfo( )
	{
		Pj1.RequestWww("gechard_info", Protocol.GechardInfo.MakeInput(), /* withCoroutine */true );
		// Set after the request is issued; nothing in this file resets it.
		Send = true;
	}
	
	static public Boolean Send = false;
	
	//---------------------------------
	// Prop
	//---------------------------------
	public long EndDate{
		get{ return _end_date;}
		set{ _end_date = value;}
	}
	public int PackageCount{ get{ return _packageGechildList.Count; } }
	
	//---------------------------------
	// Class
	//---------------------------------
	public class Package
	{
		public Boolean _soldout = false;
		int			_id 	= -1;
		public int Id 
		{
			get { return _id; }
			set { _id = value; }
		}
		public Boolean SoldOut 
		{
			get { return _soldout; }
			set { _soldout = value; }
		}	
		
		public string Price
		{
			get 
			{
				HtPID.Name product = HtPID.GetGechardPackIdProductName( _id );
				string currencyCode = HtPID.GetPInfo( product ).currencyCode;
				
				if ( BuildConfig._platform == BuildConfig.Platform.iPhone ) 
				return HtPID.GetPInfo( product ).localizedPrice;
				else
				return CashData.GetPriceStr( currencyCode, product.ToString() );
			}
		}
	}
	
	//-------------------------------------
	// method	
	//-------------------------------------
	public void AddPackage(Package package)
	{
		_packageGechildList.Add(package);
	}	
	
	public Package GetPackageFromIndex( int index ) 
	{
		if(index >= 0 && index < _packageGechildList.Count)
		{
			return _packageGechildList[index];
		}
		return null;
	}
	
	/// <summary>
	/// Maps each package id to its product and compares that product's PID string with strpId.
	/// Returns the first match, or null.
	/// </summary>
	public Package GetPackageFromPID( string strpId ) 
	{
		for( int i = 0; i < _packageGechildList.Count; i ++ )
		{
			HtPID.Name product = HtPID.GetGechardPackIdProductName( _packageGechildList[i].Id );
			string pId ;
			pId =HtPID.GetPID ( product );
			if(strpId == pId)
			{
				return _packageGechildList[i];
			}
		}
		return null;
	}
	
	public Boolean IsAvailable()
	{
		if (_enable==false)
			return false;
		Boolean isClear = MapUtil.CheckClear(2,7,1);

		if(isClear == false)
			return false;
		
		long curTime = Util.GetUnixTimestampUtcNow( true );
		
		// Unlike LimitedSaleData, the end time itself still counts as available; only a curTime
		// strictly past _end_date returns false. There is no start-time check.
		if(curTime > _end_date)
			return false;
		
		return true;
	}
		
	public void SetData( XmlNode limitedSaleNode)
	{
		// The list is cleared first, so repeated calls replace the packages rather than accumulate
		// them.
		_packageGechildList.Clear();
		_enable = Convert.ToBoolean(Convert.ToInt32(limitedSaleNode.Attributes["enable"].Value));
		
		// A disabled offer keeps only its end time and leaves the package list empty, so
		// PackageCount is 0.
		if(_enable==false)
		{
			_end_date = Convert.ToInt32(limitedSaleNode.Attributes["end_datetime"].Value);
			return ;
		}

		_end_date = Convert.ToInt32(limitedSaleNode.Attributes["end_datetime"].Value);
		
		// i runs from 1 to 3, reading gechard_prize_code1..3 and gechard_prize_enable1..3. An
		// enable value of 0 marks that package sold out; any nonzero value keeps it on sale.
		for(int i = 1 ; i<4 ; i++)
		{	
			Package newPackage = new Package();
			
			newPackage.Id = Convert.ToInt32(limitedSaleNode.Attributes[string.Format("gechard_prize_code{0}",i)].Value);
			newPackage.SoldOut = ! Convert.ToBoolean(Convert.ToInt32( limitedSaleNode.Attributes[string.Format("gechard_prize_enable{0}",i)].Value));
			
			_packageGechildList.Add (newPackage);
		}
	}	
}
