/*
 * Names Visual C++ redistributable package versions, each paired with an x86 or x64 architecture.
 */
using Microsoft.Web.WebView2.Core;
using simbox_lib;
using System.Windows.Controls;

namespace TELRAVIO.ScenarioCloud
{
    public enum RedistributablePackageVersion
    {
        VC2015x86,
        VC2015x64,
        VC2017x86,
        VC2017x64,
        VC2015to2019x86,
        VC2015to2019x64,
    }
}
