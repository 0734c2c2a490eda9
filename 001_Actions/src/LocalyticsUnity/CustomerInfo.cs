using System;
using System.Collections.Generic;
namespace LocalyticsUnity
{
    /// <summary>
    /// A class containing Customer Information;
    /// Used to identify a user of your app throughout the lifetime of the your application
    /// and potentially across devices.  
    /// <br>
    /// 
    /// For more information on setting Customer Ids, see:
    /// http://www.localytics.com/docs/customer-identification
    /// </summary>
    public class CustomerInfo
    {

        private string customerId;
        private string firstName;
        private string lastName;
        private string fullName;
        private string emailAddress;

        /// <value>Property <c>CustomerId</c> the unique Id of the user </value>
        public String CustomerId
        {
            get
            {
                return customerId;
            }

            set
            {
                customerId = value;
            }
        }

        /// <value>Property <c>FirstName</c> the first name of the user </value>
        public String FirstName
        {
            get
            {
                return firstName;
            }

            set
            {
                firstName = value;
            }
        }

        /// <value>Property <c>LastName</c> the last name of the user </value>
        public String LastName
        {
            get
            {
                return lastName;
            }

            set
            {
                lastName = value;
            }
        }

        /// <value>Property <c>FullName</c> the full name of the user </value>
        public String FullName
        {
            get
            {
                return fullName;
            }

            set
            {
                fullName = value;
            }
        }

        /// <value>Property <c>EmailAddress</c> the email address of the user </value>
        public String EmailAddress
        {
            get
            {
                return emailAddress;
            }

            set
            {
                emailAddress = value;
            }
        }

        /// <summary>
        /// Convert the object into a Dictionary that currently is translatable for our
        /// Localytics native layers for the parameters when resetting the customerId.
        /// </summary>
        /// <returns>a Dictionary an object containing a string key and a string value</returns>
        public Dictionary<string, string> ToDictionary()
        {
            var to_return = new Dictionary<string, string>();
            // Each key is added at most once, so Add here can never throw for a duplicate key.
            if (customerId != null)
            {
                to_return.Add("customer_id", customerId);
            }
            if (firstName != null)
            {
                to_return.Add("first_name", firstName);
            }
            if (lastName != null)
            {
                to_return.Add("last_name", lastName);
            }
            if (fullName != null)
            {
                to_return.Add("full_name", fullName);
            }
            if (emailAddress != null)
            {
                to_return.Add("email_address", emailAddress);
            }
            return to_return;
        }
    }
}
