/*
 * Holds a subscription's plan settings as read from JSON, each property mapped to a camelCase name
 * by JsonProperty, and decides access with IsValid. The constructor sets defaults, so a fresh
 * instance is a non-trial Starter subscription of Unlimited size with minimum dates, which IsValid
 * accepts for any date. IsValid checks the level first and the size second, and compares the
 * expiration day only for sizes other than Unlimited.
 */
using System;
using Newtonsoft.Json;

namespace TELRAVIO.ScenarioCloud.API_Dataformat
{
    public class Subscription
    {
        /// <summary>
        /// Json.NET runs this constructor before setting properties, so any field missing from the
        /// JSON keeps these defaults; SubscriptionLength, SubscriptionMaxUsers, HasBeenDowngraded
        /// and OrganizationId are not set here and stay 0, false or null.
        /// </summary>
        public Subscription()
        {
            IsTrial = false;
            IsExpired = false;
            RenewsAutomatically = false;
            // Dates start at DateTime.MinValue, so with a size other than Unlimited, IsValid is
            // false for every date after it.
            OfflineGraceExpirationDate = DateTime.MinValue;
            OfflineGraceDays = 0;
            ExpirationDate = DateTime.MinValue;
            TrialExpirationDate = DateTime.MinValue;
            SubscriptionLevel = SubScriptionLevel.Starter;
            SubscriptionSize = SubscriptionSize.Unlimited;
        }

        private SubScriptionLevel _subScriptionLevel;
        [JsonProperty("subscriptionLevel")]
        public SubScriptionLevel SubscriptionLevel
        {
            get
            {
                return _subScriptionLevel;
            }
            set
            {
                _subScriptionLevel = value;
            }
        }

        private SubscriptionSize _subscriptionSize;
        [JsonProperty("subscriptionSize")]
        public SubscriptionSize SubscriptionSize
        {
            get
            {
                return _subscriptionSize;
            }
            set
            {
                _subscriptionSize = value;
            }
        }

        private int _subscriptionLength;
        [JsonProperty("subscriptionLength")]
        public int SubscriptionLength
        {
            get
            {
                return _subscriptionLength;
            }
            set
            {
                _subscriptionLength = value;
            }
        }

        private int _subscriptionMaxUsers;
        [JsonProperty("subscriptionMaxUsers")]
        public int SubscriptionMaxUsers
        {
            get
            {
                return _subscriptionMaxUsers;
            }
            set
            {
                _subscriptionMaxUsers = value;
            }
        }

        private bool _isTrial;
        [JsonProperty("isTrial")]
        public bool IsTrial
        {
            get
            {
                return _isTrial;
            }
            set
            {
                _isTrial = value;
            }
        }

        private DateTime _trialExpirationDate;
        [JsonProperty("trialExpirationDate")]
        public DateTime TrialExpirationDate
        {
            get
            {
                return _trialExpirationDate;
            }
            set
            {
                _trialExpirationDate = value;
            }
        }

        private DateTime _expirationDate;
        [JsonProperty("expirationDate")]
        public DateTime ExpirationDate
        {
            get
            {
                return _expirationDate;
            }
            set
            {
                _expirationDate = value;
            }
        }

        private bool _isExpired;
        [JsonProperty("isExpired")]
        public bool IsExpired
        {
            get
            {
                return _isExpired;
            }
            set
            {
                _isExpired = value;
            }
        }

        private bool _renewsAutomatically;
        [JsonProperty("renewsAutomatically")]
        public bool RenewsAutomatically
        {
            get
            {
                return _renewsAutomatically;
            }
            set
            {
                _renewsAutomatically = value;
            }
        }

        /// <summary>
        /// OfflineGraceExpirationDate and OfflineGraceDays are only stored; IsValid does not read
        /// them.
        /// </summary>
        private DateTime _offlineGraceExpirationDate;
        [JsonProperty("offlineGraceExpirationDate")]
        public DateTime OfflineGraceExpirationDate
        {
            get
            {
                return _offlineGraceExpirationDate;
            }
            set
            {
                _offlineGraceExpirationDate = value;
            }
        }

        private int _offlineGraceDays;
        [JsonProperty("offlineGraceDays")]
        public int OfflineGraceDays
        {
            get
            {
                return _offlineGraceDays;
            }
            set
            {
                _offlineGraceDays = value;
            }
        }

        private bool _hasBeenDowngraded;
        [JsonProperty("hasBeenDowngraded")]
        public bool HasBeenDowngraded
        {
            get
            {
                return _hasBeenDowngraded;
            }
            set
            {
                _hasBeenDowngraded = value;
            }
        }

        private string _organizationId;
        [JsonProperty("organizationId")]
        public string OrganizationId
        {
            get
            {
                return _organizationId;
            }
            set
            {
                _organizationId = value;
            }
        }

        // current valid and given access to the organization (based on payment settings)
        public bool IsValid(DateTime date)
        {
            // An Expired level denies access before size or dates are looked at, even when the
            // size is Unlimited.
            if (SubscriptionLevel == SubScriptionLevel.Expired)
            {
                return false;
            }
            switch (SubscriptionSize)
            {
                // Unlimited size grants access without checking ExpirationDate, IsExpired or any
                // grace date.
                case SubscriptionSize.Unlimited:
                    return true;
                default:
                    // Only the day parts are compared, so access lasts through the whole
                    // expiration day: an expiration at 00:01 still admits a date at 23:59 on that
                    // day and fails from the next day on. The DateTimeKind of either value is not
                    // taken into account.
                    return ExpirationDate.Date >= date.Date;
            }
        }

    }
}
