/*
 * Shared base for converters of MovementSettingsBase objects. GetTypesAndProperties writes the
 * mouse button, key step and enabled flag into the first three slots of type and value arrays that
 * the caller owns.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;

namespace devDept.Eyeshot.Converters
{
    public abstract class MovementConverterBase : ExpandableObjectConverter
    {              
        protected MovementConverterBase() { }

        /// <summary>
        /// Callers must pass arrays of length at least three and put their own arguments from index
        /// 3 on; shorter arrays throw IndexOutOfRangeException.
        /// </summary>
        protected void GetTypesAndProperties(MovementSettingsBase settings, Type[] types, object[] properties)
        {                      
            types[0] = typeof(MouseButton);
            properties[0] = settings.MouseButton;

            types[1] = typeof(int);
            properties[1] = settings.KeysStep;

            types[2] = typeof(bool);
            properties[2] = settings.Enabled;            
        }        
    }
}
