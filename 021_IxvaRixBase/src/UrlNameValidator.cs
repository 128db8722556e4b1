using System;

namespace IxvaRix.Base
{
	[Serializable]
	public class UrlNameValidator : PropertyValidator
	{
		public UrlNameValidator( string message )
			: base( message )
		{
		}
		protected override bool IsValid( object context )
		{
			RegularExpressionValidator urlValidator = new RegularExpressionValidator("^(?=^.{3,255}$)(http(s)?:\\/\\/)[a-zA-Z0-9][-a-zA-Z0-9]{0,62}(\\.[a-zA-Z0-9][-a-zA-Z0-9]{0,62})+$", Message);
			var result = urlValidator.Validate(context);
		    foreach (var r in result)
		    {
		        // On failure, the error's text overwrites Message on this instance.
		        Message = r.ErrorMessage;
                return false;
		    }
		    return true;
		}
		
	}
}
