/*
 * Fixed service endpoints, configuration row IDs and the admin role value. Every endpoint repeats
 * the base address as literal text, so changing BaseURL does not move the others.
 */
namespace Chronos
{
    public class Constants
    {
        public const string BaseURL="http://svc.timetracking.example/tau";
        public const string AuthURL="http://svc.timetracking.example/tau/userAuthenticate.asp";
        public const string JobURL="http://svc.timetracking.example/tau/getJobV3.asp";	
		public const string GetAgendaURL="http://svc.timetracking.example/tau/getAgenda.asp";
		public const string GetActvityURL="http://svc.timetracking.example/tau/getActivityV3.asp";
		public const string GetActvityMediaURL="http://svc.timetracking.example/tau/getActivityMedia.asp";
		public const string SendActvityMediaURL="http://svc.timetracking.example/tau/sendActivityMedia.asp";
		public const string SendActvityURL="http://svc.timetracking.example/tau/sendActivityV3.asp";
		public const string ContentURL="http://svc.timetracking.example/tau/getContent.asp";
		public const string SendLocationURL="http://svc.timetracking.example/tau/sendLocation.asp";
		public const string GetMessagesURL="http://svc.timetracking.example/tau/getMessage.asp";
		public const string GetMessagesForAdminURL="http://svc.timetracking.example/tau/getMessageAdmin.asp";
		public const string SendMessagesURL="http://svc.timetracking.example/tau/sendMessage.asp";	
		public const string SendToken="http://svc.timetracking.example/tau/sendToken.asp";
		public const string GetUsersURL="http://svc.timetracking.example/tau/getUser.asp";

		/// <summary>
		/// These IDs are static fields, not constants, so code can change them at run time.
		/// </summary>
		public static int LocalizationConfigID=1;
		public static int NitificationConfigID=2;
		public static int ActivityEditorConfigID=3;
		/// <summary>
		/// A constant with the same value as NitificationConfigID, but the two are separate
		/// members.
		/// </summary>
		public const int FCMConfigID=2;

		/// <summary>
		/// AuthService sets UserInfo.IsAdmin when the server's role equals this value.
		/// </summary>
		public const int RoleAdmin=255;


    }
}
