/*
 * Merges feature results by logical AND, returning a new instance each time.
 */
using System;
using System.Collections.Generic;

namespace Rhythm.Security.AccessControl
{
	public class FeatureAuthorizationCombiner:CombinerBase<FeatureAuthorization>
	{


		/// <summary>
		/// Stops at the first false; an empty collection yields true. E.g. {true, false, true}
		/// returns false at the second item.
		/// </summary>
		public override FeatureAuthorization Combine(IEnumerable<FeatureAuthorization> collection)
		{
			if(collection==null)
			{
				throw new ArgumentNullException("collection");
			}

			foreach (var item in collection)
			{
				if(!item.Value)
				{
					return new FeatureAuthorization(){Value=false};
				}
			}

			return new FeatureAuthorization(){Value=true};
		}

		/// <summary>
		/// Both arguments must be non-null; true and false give false.
		/// </summary>
		public	override FeatureAuthorization Combine (FeatureAuthorization obj1, FeatureAuthorization obj2)
		{
			if(obj1==null)
			{
				throw new ArgumentNullException("obj1");
			}

			if(obj2==null)
			{
				throw new ArgumentNullException("obj2");
			}

			return new FeatureAuthorization(){Value=obj1.Value && obj2.Value};
		}
	}
}
