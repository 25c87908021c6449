/*
 * Holds SDK arguments and results as a string-keyed map of objects. The copy constructors copy the
 * entries, and the values are still shared with the source map.
 */
using System.Collections.Generic;

namespace VelraRia
{
	public class Parameter : Dictionary< string, object >
	{
		public Parameter()
		{
		}

		public Parameter( Parameter arg ) : base( ( IDictionary< string, object > )arg )
		{
		}

		public Parameter( Dictionary< string, object > arg ) : base( ( IDictionary< string, object > )arg )
		{
		}
	}
}
