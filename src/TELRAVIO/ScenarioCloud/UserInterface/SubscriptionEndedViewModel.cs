/*
 * Holds only the close callback; the subscription-ended window passes its End method, which closes
 * it.
 */
using System;

namespace TELRAVIO.ScenarioCloud.UserInterface
{
    public class SubscriptionEndedViewModel : ViewModelBase
    {
        public Action RequestClose { get; set; }
        public SubscriptionEndedViewModel(Action closeRequest)
        {
            RequestClose = closeRequest;
        }
    }
}
