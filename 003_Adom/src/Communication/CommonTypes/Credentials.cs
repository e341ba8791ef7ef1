using System;

namespace Telsavex.ADOM.Common.Communication.CommonTypes
{

	/// <summary>
	/// This class holds username, password and optional domain name.
	/// </summary>
	[Serializable]
	public struct Credentials
	{
        private const char DOMAIN_USERNAME_SEPARATOR='\\';
        private const char USERNAME_DOMAIN_SEPARATOR='@';

        /// <summary>
        /// Geneates a new instance of the Credentials type
        /// </summary>
        /// <param name="userName">User name</param>
        /// <param name="password">User password</param>
        /// <param name="domain">Domain name</param>
        public Credentials(string userName, string password, string domain)
        {
            // Empty strings are stored as null, so after construction a field holds either text or
            // null, never an empty string.
            this.UserName = EnsureEmptyIsNull(userName);
            this.Password = EnsureEmptyIsNull(password);
            this.Domain = EnsureEmptyIsNull(domain);
        }

        private static string EnsureEmptyIsNull(string value)
        {
            return !string.IsNullOrEmpty(value) ? value : null;
        }

        /// <summary>
        /// Geneates a new instance of the Credentials type
        /// </summary>
        /// <param name="userName">User name. If the session is Domain qualified with a separator (DOMAIN\user or user@domain) the domain part is extracted from this value</param>
        /// <param name="password">User password</param>
        public Credentials(string userName, string password)
        {

            // The split's return value is ignored; when it fails, e.g. "a\b\c" or "a@b@c", both
            // UserName and Domain come out null.
            SplitDomainQualifiedUsername(userName, out UserName, out Domain);
            // Normalised again because a split can yield empty parts, e.g. "user@" gives Domain ""
            // which becomes null here.
            this.UserName = EnsureEmptyIsNull(UserName);
            this.Domain = EnsureEmptyIsNull(Domain);
            this.Password = EnsureEmptyIsNull(password);
        }

        public string DomainQualifiedUserName
		{
			get
			{
				if (!String.IsNullOrEmpty(Domain) && !String.IsNullOrEmpty(UserName))
				{
                    return Domain + DOMAIN_USERNAME_SEPARATOR + UserName;
				}
				
				return null;
			}
		}


  
        public static bool SplitDomainQualifiedUsername(string input, out string userName, out string domain)
        {
			userName = null;
			domain = null;

            if (String.IsNullOrEmpty(input)){
				return false;
			}

            if (input.Contains(DOMAIN_USERNAME_SEPARATOR.ToString()))
            {
                string[] values = input.Split(DOMAIN_USERNAME_SEPARATOR);
                if (values.Length == 2)
                {
                    domain = values[0];
                    userName = values[1];

                    return true;
                }
                else
                {
                    return false;
                }
            }
            else if (input.Contains(USERNAME_DOMAIN_SEPARATOR.ToString()))
            {
                    string[] values = input.Split(USERNAME_DOMAIN_SEPARATOR);
                    if (values.Length == 2)
                    {
                        domain = values[1];
                        userName = values[0];

                        return true;
                    }
                    else
                    {
                        return false;
                    }             
            }
            else
            {
                userName = input;

                return true;
            }
        }

        

		/// <summary>
		/// User Name.
		/// </summary>
		public string UserName;
		
		/// <summary>
		/// Password.
		/// </summary>
		public string Password;

		/// <summary>
		/// Domain.
		/// </summary>
		public string Domain;

    }
}
