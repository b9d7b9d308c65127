namespace nornedex.General.Forms
{
    /// <summary>Information about a user that is set up after authentication</summary>
    [global::Android.Runtime.Preserve(AllMembers = true)]
    public class UserInfo
    {
        private int m_userId;
        private string m_username;
        /// <summary>
        /// Kept as given in memory and returned unchanged by ClearTextPassword.
        /// </summary>
        private string m_clearTextPassword;
        private bool m_authenticated;
        private bool m_needOnlineCheck;
        /// <summary>
        /// Starts true, so a user built without loading location data is filtered by location until
        /// this is set to false.
        /// </summary>
        private bool m_userLocationFilterEnabled = true;

        /// <summary>Creates a new instance of the UserInfo class</summary>
        public UserInfo()
        {
        }

        /// <summary>Creates a new instance of the UserInfo class</summary>
        /// <param name="userId">User id for the user</param>
        /// <param name="username">Username for the user</param>
        /// <param name="authenticated">true is user has authenticated successfully, otherwise false</param>
        public UserInfo(int userId, string username, string clearTextPassword, bool authenticated)
        {
            // Only the authenticating constructor can set NeedOnlineCheck; an unauthenticated
            // instance starts with it false, and so does the parameterless constructor.
            m_userId = userId;
            m_username = username;
            m_clearTextPassword = clearTextPassword;
            m_authenticated = authenticated;
            // The flag is set here once; later changes to HasAuthenticated do not update
            // NeedOnlineCheck.
            if (m_authenticated)
            {
                m_needOnlineCheck = true;
            }
        }

        /// <summary>Gets or sets the user id of the user</summary>
        /// <value>An Int32 representing the user id of the user</value>
        public int UserId
        {
            get { return m_userId; }
            set { m_userId = value; }
        }

        /// <summary>Gets or sets the username of the user</summary>
        /// <value>A String representing the username of the user</value>
        public string Username
        {
            get { return m_username; }
            set { m_username = value; }
        }

        /// <summary>Gets or sets whether the user should be restricted to only see records where he enters the location</summary>
        /// <value>A Boolean representing whether the UserLocation table has any record with key userid</value>
        public bool UserLocationFilterEnabled
        {
            get { return m_userLocationFilterEnabled; }
            set { m_userLocationFilterEnabled = value; }
        }

        /// <summary>Gets or sets a Boolean value indicating whether the user has authenticated successfully</summary>
        /// <value>True if the user has authenticated successfully, otherwise false</value>
        public bool HasAuthenticated
        {
            get { return m_authenticated; }
            set { m_authenticated = value; }
        }

        /// <summary>Gets or sets a Boolean value indicating whether the user needs an online check should there be an error while offline (e.g. wrong password)</summary>
        /// <value>True if the user needs an online check should there be an error while offline (e.g. wrong password), otherwise false</value>
        public bool NeedOnlineCheck
        {
            get { return m_needOnlineCheck; }
            set { m_needOnlineCheck = value; }
        }

        /// <summary>Gets or sets the password of the user</summary>
        /// <value>A String representing the password of the user</value>
        public string ClearTextPassword
        {
            get { return m_clearTextPassword; }
            set { m_clearTextPassword = value; }
        }
    }
}
