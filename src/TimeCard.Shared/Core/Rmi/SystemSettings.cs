/*
 * Serializable container of five string properties, a creation value and login and role
 * credentials, with no logic of its own.
 */
using System;

namespace Brabenia.TimeCard.Core.Rmi
{
	[Serializable]
	public class SystemSettings
	{
		public string Created { get; set; }
		public string CryptedLoginUser { get; set; }
		public string CryptedLoginUserPwd { get; set; }
		public string CryptedRole { get; set; }
		public string CryptedRolePwd { get; set; }
	}
}
