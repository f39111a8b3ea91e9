using System;

namespace TELRAVIO.ScenarioCloud.API_Dataformat
{
    /// <summary>
    /// A scenario that the user may run regardless of the subscription, until validTo (DateTime.MinValue: for ever)
    /// </summary>
    public class WhitelistScenario
    {
        private string _scenarioId;
        public string scenarioId { get { return _scenarioId; } set { _scenarioId = value; } }

        private DateTime _validTo;
        public DateTime validTo { get { return _validTo; } set { _validTo = value; } }
    }
}
