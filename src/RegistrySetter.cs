/*
 * Describes one registry value to write: its name, data and kind, with the kind inferred from the
 * data's type when none is given.
 */
using Microsoft.Win32;

namespace Ms3dmm.MetroInstaller
{
    public struct RegistrySetter
    {
        public string Name { get; set; }
        public object Value { get; set; }
        public RegistryValueKind ValueKind { get; set; }

        public RegistrySetter(string name, object value, RegistryValueKind valueKind = RegistryValueKind.None)
        {
            Name = name;
            Value = value;
            ValueKind = valueKind;
            // Inference maps string to String, string[] to MultiString, byte[] to Binary, int to
            // DWord and long to QWord; any other type keeps None. Value must not be null when no
            // kind is given, since its type is read here.
            if (ValueKind == RegistryValueKind.None)
            {
                var type = Value.GetType();
                if ( type== typeof(string))
                {
                    ValueKind = RegistryValueKind.String;
                }
                else if ( type== typeof(string[]))
                {
                    ValueKind = RegistryValueKind.MultiString;
                }
                else if(type == typeof(byte[]))
                {
                    ValueKind = RegistryValueKind.Binary;
                }
                else if(type == typeof(int))
                {
                    ValueKind = RegistryValueKind.DWord;
                }
                else if(type == typeof(long))
                {
                    ValueKind = RegistryValueKind.QWord;
                }    
            }

        }
    }
}
