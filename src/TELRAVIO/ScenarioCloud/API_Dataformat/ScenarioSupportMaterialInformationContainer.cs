/*
 * Wraps one ScenarioSupportMaterialInformation under a scenario property and adds no other state.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;




namespace TELRAVIO.ScenarioCloud.API_Dataformat
{
    public class ScenarioSupportMaterialInformationContainer
    {
        private ScenarioSupportMaterialInformation _scenario;
        public ScenarioSupportMaterialInformation scenario { get => this._scenario;  set => this._scenario = value; }
    }
}
