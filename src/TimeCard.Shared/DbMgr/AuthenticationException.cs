/*
 * Declares six exception types for separate authentication failure cases, each deriving from
 * AuthenticationException with the usual empty, message and message-plus-inner constructors, so
 * callers can catch them all together or one by one.
 */
using System;
using System.Security.Authentication;

namespace Brabenia.TimeCard.DbMgr {
	/// <summary>
	/// The types add no members of their own. Their constructors pass the message and inner
	/// exception straight to the base class, so only the type tells the cases apart.
	/// </summary>
	public class InvalidPasswordException : AuthenticationException {
		public InvalidPasswordException() {
		}

		public InvalidPasswordException(string message) : base(message) {
		}

		public InvalidPasswordException(string message, Exception inner) : base(message, inner) {
		}
	}

	public class InvalidTokenException : AuthenticationException {
		public InvalidTokenException() {
		}

		public InvalidTokenException(string message) : base(message) {
		}

		public InvalidTokenException(string message, Exception inner) : base(message, inner) {
		}
	}

	public class InvalidUserException : AuthenticationException {
		public InvalidUserException() {
		}

		public InvalidUserException(string message) : base(message) {
		}

		public InvalidUserException(string message, Exception inner) : base(message, inner) {
		}
	}

	public class LoginException : AuthenticationException {
		public LoginException() {
		}

		public LoginException(string message) : base(message) {
		}

		public LoginException(string message, Exception inner) : base(message, inner) {
		}
	}

	public class LoginLockedException : AuthenticationException {
		public LoginLockedException() {
		}

		public LoginLockedException(string message) : base(message) {
		}

		public LoginLockedException(string message, Exception inner) : base(message, inner) {
		}
	}

	public class LoginDateRangeException : AuthenticationException {
		public LoginDateRangeException() {
		}

		public LoginDateRangeException(string message) : base(message) {
		}

		public LoginDateRangeException(string message, Exception inner) : base(message, inner) {
		}
	}
}
