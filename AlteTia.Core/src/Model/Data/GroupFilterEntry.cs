/*
 * Holds one on/off filter entry for a group, serialized to JSON as key and value. Header is
 * excluded from JSON, so it is null after deserializing until it is set again. Each setter raises
 * PropertyChanged only when the value changes, comparing keys ordinally and headers with
 * object.Equals.
 */
using MvvmCross.ViewModels;
using Newtonsoft.Json;

namespace AlteTia.Core.Model.Data
{
    public class GroupFilterEntry : MvxNotifyPropertyChanged
    {
        #region Fields

        private string _key;
        private bool _value;
        private IGroupHeader _header;

        #endregion

        #region Properties

        [JsonProperty("key")]
        public string Key
        {
            get => _key;
            set
            {
                if (string.Equals(_key, value, System.StringComparison.Ordinal))
                    return;

                _key = value;

                RaisePropertyChanged(() => Key);
            }
        }

        [JsonProperty("value")]
        public bool Value
        {
            get => _value;
            set
            {
                if (_value == value)
                    return;

                _value = value;

                RaisePropertyChanged(() => Value);
            }
        }

        [JsonIgnore]
        public IGroupHeader Header
        {
            get => _header;
            set
            {
                if (Equals(_header, value))
                    return;

                _header = value;

                RaisePropertyChanged(() => Header);
            }
        }

        #endregion
    }
}
