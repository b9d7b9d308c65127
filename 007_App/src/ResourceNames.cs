/*
 * Holds named string constants and a run of negative integer status codes from -2 to -17 that
 * other code compares against; the class has no state or behaviour of its own.
 */
using UtilitiesMD;
using System.Diagnostics.CodeAnalysis;



namespace App
{
	public class ResourceNames
	{
		public const string AuditForCustomerName 				= "AuditForCustomer";
		public const string LocationForCustomerName 			= "LocationForCustomer";
		public const string AddressForCustomerName 				= "AddressForCustomer";
		public const string CustomerForUserName 				= "CustomerForUser";
		public const string AuditForLocationName 				= "AuditForLocation";
		public const string SharedSecretName                     = "SharedSecret";
		public const string LocationForUserName 				= "LocationForUser";

		/// <summary>
		/// Each value is the negation of the number in its name, so StatusCode05 is -5. All are
		/// below -1, so SchemaConstants.IsErrorCode treats every one as an error.
		/// </summary>
		public const int StatusCode02					= -2;
		public const int StatusCode03 					= -3;
		public const int StatusCode04			= -4;
		public const int StatusCode05		= -5;
		public const int StatusCode06		= -6;
		public const int StatusCode07			= -7;
		public const int StatusCode08			= -8;
		public const int StatusCode09				= -9;
		public const int StatusCode10					= -10;
		public const int StatusCode11			= -11;
		public const int StatusCode12			= -12;
		public const int StatusCode13				= -13;
		public const int StatusCode14			= -14;
		public const int StatusCode15		= -15;
		public const int StatusCode16				= -16;
		public const int StatusCode17 		= -17;

		public ResourceNames()
		{
		}
	}
}
