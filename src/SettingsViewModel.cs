/*
 * Builds the rows of the settings screen and applies changes to the location setting. The location
 * switch comes from a cached Config whose Value 1 means on. GetConfigData, GetLocationModel and
 * UpdateConfic all read that cache, and UpdateConfic refreshes it and raises SettingsChanged after
 * storing a new value. The language rows mark which of the eight languages is current.
 */
using System;
using System.Collections.Generic;

namespace Chronos
{
    public class SettingsViewModel : BaseViewModel
    {
        private ISyncService _syncService;
        public Config _systemConfig;
        /// <summary>
        /// Raised with null event data, and only when UpdateConfic stores a value that differs from
        /// the cached one.
        /// </summary>
        public EventHandler SettingsChanged;
        public UserInfo User { get; set; }
        public SettingsViewModel(IGeneralService service, ISyncService syncService) : base()
        {
            _service = service;
            _syncService = syncService;
            Keys = "'espanol','english','croatian','portugues','albanian','german','italian','french','settings','version','languages','change_lang','timer_geo_no','timer_geo_yes','close','timer_geo_title','user_id_number','language_change_is_impossible','information','information_title'";
            FillStrings();
            _systemConfig = service.GetLocalizationConfig();
            // Index 0 holds the 'no' label and index 1 the 'yes' label. GetConfigData uses the
            // same order, with Value 1 selecting the second entry.
            ConfigSelectorItems = new string[] { Loc("timer_geo_no"), Loc("timer_geo_yes") };
            User = _service.GetCurrentUser();
        }

        public bool SyncContent()
        {
            return _syncService.SyncContent();
        }

        /// <summary>
        /// Returns two rows, off then on, with exactly one marked current. A missing config or any
        /// Value other than 1 marks the off row; for example, Value 2 marks off.
        /// </summary>
        public List<LocationConfigModel> GetConfigData()
        {
            List<LocationConfigModel> items = new List<LocationConfigModel>();
            var location = _systemConfig != null && _systemConfig.Value == 1;

            items.Add(new LocationConfigModel
            {
                Label = ConfigSelectorItems[0],
                IsCurrent = !location
            });

            items.Add(new LocationConfigModel
            {
                Label = ConfigSelectorItems[1],
                IsCurrent = location
            });

            return items;
        }

        public string[] ConfigSelectorItems;

        /// <summary>
        /// Returns one row per language in a fixed order, with IsCurrent true only on the row whose
        /// Lang equals lang.
        /// </summary>
        public List<LanguageModel> GetData(Languages lang)
        {
            return new List<LanguageModel>
            {
                new LanguageModel { Label = Loc("french"), IsCurrent = (lang == Languages.fr), Lang = Languages.fr},
                new LanguageModel { Label = Loc("german"),IsCurrent = Languages.de == lang, Lang = Languages.de },
                new LanguageModel { Label = Loc("italian"), IsCurrent = Languages.it == lang, Lang = Languages.it},
                new LanguageModel { Label = Loc("espanol"), IsCurrent = Languages.es == lang, Lang = Languages.es},
                new LanguageModel { Label = Loc("english"), IsCurrent = Languages.en == lang, Lang = Languages.en},
                new LanguageModel { Label = Loc("croatian"), IsCurrent = Languages.hr == lang, Lang = Languages.hr},
                new LanguageModel { Label = Loc("portugues"), IsCurrent = Languages.pt == lang, Lang = Languages.pt},
                new LanguageModel { Label = Loc("albanian"), IsCurrent = Languages.sq == lang, Lang = Languages.sq},
            };
        }

        /// <summary>
        /// Finds the row for the current language and shows its label as the value. Only a value
        /// outside the eight listed members leaves lg null, and that exception, like any other,
        /// falls back to the localized 'french' text.
        /// </summary>
        public SettingModel GetLanguageModel(Languages currentLang)
        {
            try
            {
                var lg = GetData(currentLang).Find(l => l.Lang == currentLang);
                return new SettingModel
                {
                    Label = Loc("languages"),
                    Value = Loc(lg.Label)
                };
            }
            catch
            {
                return new SettingModel
                {
                    Label = Loc("languages"),
                    Value = Loc("french")
                };
            }
        }

        /// <summary>
        /// Defaults to the 'no' label when no config was loaded. Only Value 1 shows 'yes'.
        /// </summary>
        public SettingModel GetLocationModel()
        {
            var value = Loc("timer_geo_no");
            if (_systemConfig != null)
            {
                value = _systemConfig.Value == 1 ? Loc("timer_geo_yes") : Loc("timer_geo_no");
            }
            return new SettingModel
            {
                Label = Loc("timer_geo_title"),
                Value = value
            };
        }

        /// <summary>
        /// The information row carries an empty value.
        /// </summary>
        public SettingModel GetInfoModel()
        {
            return new SettingModel
            {
                Label = Loc("information"),
                Value = ""
            };
        }

        /// <summary>
        /// Does nothing when the cached value already equals useLocation. Otherwise it writes the
        /// new value, reloads the config so later reads see it, and notifies listeners. With no
        /// config loaded, any value is written.
        /// </summary>
        public void UpdateConfic(int useLocation)
        {
            if (_systemConfig != null && _systemConfig.Value == useLocation)
            {
                return;
            }
            _service.SetLocationConfigValue(useLocation);
            _systemConfig = _service.GetLocalizationConfig();
            SettingsChanged?.Invoke(this, null);
        }
    }

    public class LocationConfigModel
    {
        public string Label { get; set; }
        public bool IsCurrent { get; set; }
    }

    public class LanguageModel
    {
        public Languages Lang { get; set; }
        public string Label { get; set; }
        public bool IsCurrent { get; set; }
    }

    /// <summary>
    /// Holds the label and value pair for one settings row.
    /// </summary>
    public class SettingModel
    {
        public string Label { get; set; }
        public string Value { get; set; }
    }
}
