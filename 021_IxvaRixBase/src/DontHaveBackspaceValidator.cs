/*
 * Rejects a string that has a space inside it after trimming, so " ab " passes but "a b" fails;
 * context must be a non-null string.
 */
using System;

namespace IxvaRix.Base
{
	[Serializable]
	public class DontHaveBackspaceValidator : PropertyValidator
	{
		public DontHaveBackspaceValidator( string message )
			: base( message )
		{
		}
		protected override bool IsValid( object context )
		{
			var actual = (string) context;
		    if (actual.Trim().Contains(" "))
		    {
		        return false;
            }
            return true;
		}
	}
}
