/*
 * Detects which Visual C++ runtime packages are registered in the Windows registry and summarizes
 * them. IsInstalled maps each RedistributablePackageVersion to one or two registry keys. It counts
 * a package as present when a value under the key starts with a StringTable prefix.
 * CheckForVCRedistInstalled runs this check for every enum value and adds each package's display
 * name from GetPackageString to the installed or missing text. It returns true if any of the three
 * runtime families is found in either architecture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using Localization;

namespace TELRAVIO.ScenarioCloud
{
    public class DependencyChecker
    {

        /// <summary>
        /// Any exception yields false. A key without the value makes the cast give null and
        /// StartsWith throw, and the catch turns that into "not installed". An enum value with no
        /// case also yields false.
        /// </summary>
        public static bool IsInstalled(RedistributablePackageVersion redistributableVersion)
        {
            try
            {
                switch (redistributableVersion)
                {
                    case RedistributablePackageVersion.VC2015to2019x86:
                        // the x86 and x64 runtimes register the same key path, each in its own registry view
                        using (RegistryKey keyX86 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(StringTable.GetText62(), false))
                            if (keyX86 == null)
                            {
                                return false;
                            }
                            else if (((string)keyX86.GetValue(StringTable.GetText63())).StartsWith(StringTable.GetText64()))
                            {
                                return true;
                            }
                        // Reached when the key exists but its value lacks the prefix; the switch
                        // then falls through to the final return false.
                        break;

                    case RedistributablePackageVersion.VC2015to2019x64:
                        // Reads the same key path as the x86 case, but from the 64-bit view.
                        using (RegistryKey keyX64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).OpenSubKey(StringTable.GetText62(), false))
                            if (keyX64 == null)
                            {
                                return false;
                            }
                            else if (((string)keyX64.GetValue(StringTable.GetText63())).StartsWith(StringTable.GetText64()))
                            {
                                return true;
                            }
                        break;

                    case RedistributablePackageVersion.VC2017x86:
                        // The two candidate keys under HKEY_CLASSES_ROOT are tried in order. A
                        // missing key moves on to the next path, and so does a value without the
                        // prefix. A key that lacks the value ends the check with false. For
                        // example, if the first key is absent and the second matches, the result
                        // is true.
                        var paths2017x86 = new List<string>();
                        paths2017x86.Add(StringTable.GetText65());
                        paths2017x86.Add(StringTable.GetText66());
                        foreach (string path in paths2017x86)
                        {
                            using RegistryKey x = Registry.ClassesRoot.OpenSubKey(path, false);
                            if (x != null)
                            {
                                var redistributableDisplayString = x.GetValue(StringTable.GetText63());
                                if (redistributableDisplayString == null)
                                {
                                    return false;
                                }
                                else if (((string)redistributableDisplayString).StartsWith(StringTable.GetText64()))
                                {
                                    return true;
                                }
                            }
                        }
                        break;

                    case RedistributablePackageVersion.VC2017x64:
                        // Same search as the x86 2017 case, over its own two paths.
                        var paths2017x64 = new List<string>();
                        paths2017x64.Add(StringTable.GetText67());
                        paths2017x64.Add(StringTable.GetText68());
                        foreach (string path in paths2017x64)
                        {
                            using RegistryKey x = Registry.ClassesRoot.OpenSubKey(path, false);
                            if (x != null)
                            {
                                var redistributableDisplayString = x.GetValue(StringTable.GetText63());
                                if (redistributableDisplayString == null)
                                {
                                    return false;
                                }
                                else if (((string)redistributableDisplayString).StartsWith(StringTable.GetText64()))
                                {
                                    return true;
                                }
                            }
                        }
                        break;

                    case RedistributablePackageVersion.VC2015x86:
                        // Registry.LocalMachine opens the process's default registry view, whereas
                        // the 2015-2019 cases name a view explicitly.
                        using (RegistryKey key2015x86 = Registry.LocalMachine.OpenSubKey(StringTable.GetText69(), false))
                            if (key2015x86 == null)
                            {
                                return false;
                            }
                            else if (((string)key2015x86.GetValue(StringTable.GetText63())).StartsWith(StringTable.GetText64()))
                            {
                                return true;
                            }
                        break;

                    case RedistributablePackageVersion.VC2015x64:
                        using (RegistryKey key2015x64 = Registry.LocalMachine.OpenSubKey(StringTable.GetText70(), false))
                            if (key2015x64 == null)
                            {
                                return false;
                            }
                            else if (((string)key2015x64.GetValue(StringTable.GetText63())).StartsWith(StringTable.GetText64()))
                            {
                                return true;
                            }
                        break;
                }

                // Also reached by the 2017 cases when neither path produced a decision.
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Enum values without a case get a generic default text instead of an exception.
        /// </summary>
        public static string GetPackageString(RedistributablePackageVersion redistributablevalue)
        {
            switch (redistributablevalue)
            {
                case RedistributablePackageVersion.VC2015to2019x86:
                    return StringTable.GetText71();

                case RedistributablePackageVersion.VC2015to2019x64:
                    return StringTable.GetText72();

                case RedistributablePackageVersion.VC2017x86:
                    return StringTable.GetText73();

                case RedistributablePackageVersion.VC2017x64:
                    return StringTable.GetText74();

                case RedistributablePackageVersion.VC2015x86:
                    return StringTable.GetText75();

                case RedistributablePackageVersion.VC2015x64:
                    return StringTable.GetText76();

                default:
                    return StringTable.GetText77();
            }
        }
        public static bool CheckForVCRedistInstalled(out string installed, out string notInstalled)
        {
            // Keyed by enum value so the family checks below can look up each result.
            var results = new Dictionary<RedistributablePackageVersion, bool>();

            // Both texts start empty and grow by one formatted entry per package checked, so each
            // package lands in exactly one of them.
            installed = String.Empty;
            notInstalled = String.Empty;

            
            foreach (RedistributablePackageVersion redistVersion in System.Enum.GetValues(typeof(RedistributablePackageVersion)).Cast<RedistributablePackageVersion>())
            {
                bool isInstalled = IsInstalled(redistVersion);

                results.Add(redistVersion, isInstalled);

                // Each entry uses the same format and leading text; only the package name differs.
                if (isInstalled)
                    installed += string.Format(StringTable.GetText78(), StringTable.GetText79(), GetPackageString(redistVersion));
                else
                    notInstalled += string.Format(StringTable.GetText78(), StringTable.GetText79(), GetPackageString(redistVersion));
            }

            // One installed member of the 2015-2019, 2015 or 2017 pair is enough. For example,
            // with only VC2017x64 present, the first two tests fail and the third passes. The out
            // texts are complete before any of these returns.
            if (results[RedistributablePackageVersion.VC2015to2019x64] || results[RedistributablePackageVersion.VC2015to2019x86])
                return true;


            if (results[RedistributablePackageVersion.VC2015x64] || results[RedistributablePackageVersion.VC2015x86])
                return true;


            if (results[RedistributablePackageVersion.VC2017x64] || results[RedistributablePackageVersion.VC2017x86])
                return true;

            // None of the six checked packages was found.
            return false;
        }
    }
}
