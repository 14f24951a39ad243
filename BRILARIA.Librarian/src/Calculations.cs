using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using BRILARIA.Library.Shared;

namespace BRILARIA.Librarian
{
    /// <summary>
    /// Version comparison and availability rules for components offered for download.
    /// </summary>
    static class Calculations
    {
        public static bool Outdated(string CurrentlyInstalledVersion, string LatestVersion)
        {
            // A missing version on either side always counts as outdated, so the component is
            // offered.
            if (string.IsNullOrEmpty(CurrentlyInstalledVersion) || string.IsNullOrEmpty(LatestVersion)) { return true; }
            if (CurrentlyInstalledVersion == "0.0") { return true; }

            bool outdated = false;
            double value, value2;
            // Both strings parse as one number only when they are plain digits, for example "3"
            // below "10"; dotted versions compare segment by segment below, so "1.5" is below "1.10".
            if (double.TryParse(CurrentlyInstalledVersion, NumberStyles.None, CultureInfo.InvariantCulture, out value) &&
                double.TryParse(LatestVersion, NumberStyles.None, CultureInfo.InvariantCulture, out value2))
            {
                if (value < value2)
                {
                    outdated = true;
                }
            }
            else
            {
                List<string> installed = CurrentlyInstalledVersion.ToUpper().Split('.').ToList<string>();
                List<string> latest = LatestVersion.ToUpper().Split('.').ToList<string>();

                // A segment missing on the installed side counts as 0, so "1.2" is below "1.2.1";
                // extra installed segments are ignored.
                while (installed.Count < latest.Count) { installed.Add("0"); }
                for (int slots = 0; slots < installed.Count && slots < latest.Count; slots++)
                {
                    if (double.TryParse(installed[slots], out value) && double.TryParse(latest[slots], out value2))
                    {
                        if (value < value2)
                        {
                            outdated = true;
                            break;
                        }
                        else if (value > value2)
                        {
                            break;
                        }
                    }
                    else
                    {
                        // Digit runs are padded to the same width, so "10A" against "9A" is
                        // decided by 10 against 9.
                        int width = Math.Max(installed[slots].Length, latest[slots].Length);
                        installed[slots] = Regex.Replace(installed[slots], "[0-9]+", m => m.Value.PadLeft(width, '0'));
                        latest[slots] = Regex.Replace(latest[slots], "[0-9]+", m => m.Value.PadLeft(width, '0'));
                        int letter;
                        for (letter = 0; letter < installed[slots].Length && letter < latest[slots].Length; letter++)
                        {
                            char inst = installed[slots][letter];

                            if (double.TryParse(inst.ToString(), out value)
                                && double.TryParse(latest[slots][letter].ToString(), out value2))
                            {
                                if (value < value2)
                                {
                                    outdated = true;
                                    break;
                                }
                                else if (value > value2)
                                {
                                    // A higher installed digit settles the result at once and
                                    // skips every later slot.
                                    return false;
                                }
                            }
                            else if (installed[slots][letter] < latest[slots][letter])
                            {
                                outdated = true;
                                break;
                            }
                            else if (installed[slots][letter] > latest[slots][letter])
                            {
                                return false;
                            }
                        }
                        // Reached even after a break on a smaller digit, so any latest slot of at
                        // least letter + 1 characters still marks the version outdated.
                        if (latest[slots].Length >= letter + 1)
                        {
                            outdated = true;
                        }
                        // An outdated slot decides; later slots are not compared.
                        if (outdated)
                        {
                            break;
                        }
                    }
                }
            }
            return outdated;
        }

        /// <summary>
        /// Used to compare a CompletedFile to another CompletedFile.
        /// </summary>
        /// <param name="CurrentlyInstalledVersion">The version to compare to the latest version.</param>
        /// <param name="LatestVersion">The version that should be the most recent.</param>
        /// <returns>Returns true if the CurrentlyInstalledVersion is older than the latest version.</returns>
        public static bool Outdated(CompletedFile CurrentlyInstalledVersion, CompletedFile LatestVersion)
        {
            string installed = null;
            string latest = null;
            // A null file or null version becomes null and so counts as outdated.
            if (CurrentlyInstalledVersion != null && CurrentlyInstalledVersion.Version != null) { installed = CurrentlyInstalledVersion.Version; }
            if (LatestVersion != null && LatestVersion.Version != null) { latest = LatestVersion.Version; }
            return Calculations.Outdated(installed, latest);
        }

        /// <summary>
        /// Checks whether the user has the capacity to install the eCAT level required by the component.
        /// </summary>
        /// <param name="Component">The component to check. Assumed not null.</param>
        public static bool LevelAvailable(Library.Shared.XMLSerials.XBFComponentsComponent Component)
        {
            // A level of zero or none needs no native lookup and is always available.
            if (Component.ECATLevel.GetValueOrDefault(0) == 0) { return true; }

            long enableLevel = NativeMethods.GetEcatEnableLevel();

            if (enableLevel >= Component.ECATLevel.GetValueOrDefault(0)) { return true; }

            return false;
        }
        public static bool TimeAvailable(Library.Shared.XMLSerials.XBFComponentsComponent Component)
        {
            DateTime actDate;
            CultureInfo culture = new CultureInfo("en-US");
            // A level of 150 or more, or a missing public release date, judges availability by the
            // last update date instead.
            if (NativeMethods.GetEcatEnableLevel() >= 150 || string.IsNullOrEmpty(Component.PublicRelease))
            {
                // Dates are month first; a date that fails both formats leaves the component
                // unavailable.
                if (DateTime.TryParseExact(Component.LastUpdated, new string[] { "MM-dd-yy", "MM-dd-yyyy" }, culture, DateTimeStyles.None, out actDate))
                {
                    return actDate < DateTime.Now;
                }

            }
            else if (DateTime.TryParseExact(Component.PublicRelease, new string[] { "MM-dd-yy", "MM-dd-yyyy" }, culture, DateTimeStyles.None, out actDate))
            {
                return actDate < DateTime.Now;
            }
            return false;
        }
    }
}
