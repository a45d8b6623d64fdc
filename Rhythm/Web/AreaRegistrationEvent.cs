/*
 * An event carrying an area's name, registration and context; its Message puts the area name after
 * fixed text.
 */
namespace Rhythm.Web
{
	public class AreaRegistrationEvent: Event
	{
		public string AreaName { get; set; }
		public AreaRegistration AreaRegistration { get ; set ; }
		public AreaRegistrationContext AreaRegistrationContext { get; set; }

		public override string Message => string.Format("AreaRegistration for area:" + AreaName);
	}
}
