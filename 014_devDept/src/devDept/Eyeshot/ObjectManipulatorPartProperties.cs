/*
 * Holds the color, visibility and selectability settings for one part of an object manipulator,
 * all set together by the constructor. The type converter attribute controls how the designer
 * shows and edits the value, while each property is hidden from designer code serialization.
 */
#region Usings

using System;
using System.ComponentModel;
using System.Drawing;
using devDept.Eyeshot.Control.Converters;

#endregion

namespace devDept.Eyeshot
{
    [Serializable]
    [TypeConverter(typeof(ObjectManipulatorPartPropertiesConverter))]
    public class ObjectManipulatorPartProperties
    {
        public ObjectManipulatorPartProperties( Color color, bool visible, bool selectable )
        {
            this.Color = color;
            this.Visible = visible;
            this.Selectable = selectable;
        }

        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public Color Color { get; set; }

        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public bool Visible { get; set; }

        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public bool Selectable { get; set; }


        #region Equals

        /// <summary>
        /// Two instances are equal only when Visible, Color and Selectable all match; a null
        /// argument or an object of another type gives false.
        /// </summary>
        public override bool Equals( object obj )
        {
            if( obj == null ) return false;

            ObjectManipulatorPartProperties propIn = obj as ObjectManipulatorPartProperties;
            if( propIn == null ) return false;
            else return ( Visible == propIn.Visible && Color == propIn.Color && Selectable == propIn.Selectable );
        }

        #endregion
    }
}
