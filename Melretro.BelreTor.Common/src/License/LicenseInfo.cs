/*
 * Holds a serializable snapshot of an installed license's state: flags for expiry, trial, beta,
 * activation, unlimited and permanent status, plus serial number, type name, a limit and days to
 * expiry. Each value is a plain settable property with no validation.
 */
using System;

namespace Melretro.BelreTor.Common.License
{
	/// <summary>
	/// This is intended to be a general description of the state of the installed license.
	/// </summary>
	[Serializable]
	public class LicenseInfo
	{
		/// <summary>
		/// Starts true, so a new instance reads as expired until a caller clears it; the other
		/// flags start false and the numbers start at zero.
		/// </summary>
		private bool _isExpired = true;
		private bool _isUnlimited;
		private bool _isPermanent;
		private bool _isActivated;
		private bool _isTrial;
		private bool _isBeta;

		private int _limit;
		private int _daysToExpire;

		public string SerialNumber
		{
			get; set;
		}

		public string LicenseType
		{
			get; set;
		}

		public bool IsExpired
		{
			get { return _isExpired; }
			set { _isExpired = value; }
		}

		public bool IsTrial
		{
			get { return _isTrial; }
			set { _isTrial = value; }
		}

		public bool IsBeta
		{
			get { return _isBeta; }
			set { _isBeta = value; }
		}

		public bool IsActivated
		{
			get { return _isActivated; }
			set { _isActivated = value; }
		}

		public bool IsUnlimited
		{
			get { return _isUnlimited; }
			set { _isUnlimited = value; }
		}

		public bool IsPermanent
		{
			get { return _isPermanent; }
			set { _isPermanent = value; }
		}

		public int Limit
		{
			get { return _limit; }
			set { _limit = value; }
		}

		public int DaysToExpire
		{
			get { return _daysToExpire; }
			set { _daysToExpire = value; }
		}

	}
}
