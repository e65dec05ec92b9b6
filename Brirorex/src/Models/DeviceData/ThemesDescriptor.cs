/*
 * Describes a list of named themes; each theme names a source, a sensor, a virtual sensor and an
 * animated sensor, and themes can be looked up by name.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

namespace Brirorex.Models.DeviceData
{
    public class ThemesDescriptor
    {
        public IList<Theme> Themes { get; set; }

        public class Theme
        {
            public string Name { get; set; }
            public string Source { get; set; }
            public string Sensor { get; set; }
            public string VirtualSensor { get; set; }
            public string AnimatedSensor { get; set; }
        }

        /// <summary>
        /// Linear, case-sensitive search that returns the first match when names repeat. It throws
        /// an Exception naming the missing theme when none matches, and fails as well if Themes is
        /// null.
        /// </summary>
        public Theme getThemeFromName(string Name)
        {
            foreach (Theme theme in Themes)
            {
                if (theme.Name == Name)
                {
                    return theme;
                }
            }
            throw new Exception(Name + " not found");
        }
    }
}
