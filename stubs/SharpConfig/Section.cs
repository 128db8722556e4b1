// Stand-in for SharpConfig's Section (library not served): a named list of settings.
using System;
using System.Collections.Generic;

namespace SharpConfig
{
    public class Section
    {
        private readonly List<Setting> _settings = new List<Setting>();

        internal Section(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        internal IEnumerable<Setting> Settings
        {
            get { return _settings; }
        }

        /// <summary>Returns the named setting, adding an empty one when it is missing.</summary>
        public Setting this[string name]
        {
            get
            {
                var setting = _settings.Find(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
                if (setting == null)
                {
                    setting = new Setting(name);
                    _settings.Add(setting);
                }
                return setting;
            }
        }
    }
}
