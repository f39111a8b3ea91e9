using Newtonsoft.Json;
using Sanity.Linq;
using simbox_client_lib;
using simbox_lib;
using System.Windows.Automation;

namespace TELRAVIO.ScenarioCloud.API_Dataformat
{
    #region Workgroup

    public enum SubScriptionLevel
    {
        Starter=0,
        Professional=1,
        Expired=2,
    }

    /**
     * Determines what the subscription user limitations are
     * basically if a group is allowed to invite big number of people or not
     */
    public enum SubscriptionSize
    {
        Unlimited=0,
        Small=1,
        Medium=2,
    }
    #endregion
}
