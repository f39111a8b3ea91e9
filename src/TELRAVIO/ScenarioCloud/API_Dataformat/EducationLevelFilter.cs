/*
 * Holds one boolean filter flag, undergraduate, which defaults to false.
 */
namespace TELRAVIO.ScenarioCloud.API_Dataformat
{
    public class EducationLevelFilter
    {
        private bool _undergraduate;
        public bool undergraduate { get { return _undergraduate; } set { _undergraduate = value; } }
    }
}
