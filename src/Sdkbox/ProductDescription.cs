/*
 * Serializable value type pairing a product's name and id with a consumable flag.
 */
using System;


namespace Sdkbox
{
	[Serializable]
	public struct ProductDescription
	{
		public string name;
		public string id;
		public bool consumable;
	}
}
