using System.Collections.Generic;

namespace devDept.Serialization
{
    /// <summary>
    /// Wraps a property value of any kind (custom properties, extended data, IFC property sets) so
    /// the surrogates can store it next to its key. A null value is wrapped like any other.
    /// </summary>
    public class ProtoObject
    {
        public ProtoObject(object value)
        {
            Object = value;
        }

        /// <summary>The wrapped value.</summary>
        public object Object { get; set; }
    }

    /// <summary>
    /// Converts IFC property sets (set name to property name to value) between plain values and
    /// <see cref="ProtoObject"/> wrappers. A null dictionary stays null.
    /// </summary>
    public static class ProtoObjectSurrogate
    {
        public static Dictionary<string, Dictionary<string, object>> IfcPropertiesToObjects(Dictionary<string, Dictionary<string, ProtoObject>> properties)
        {
            if (properties == null)
                return null;

            var result = new Dictionary<string, Dictionary<string, object>>(properties.Count);
            foreach (var set in properties)
            {
                Dictionary<string, object> values = null;
                if (set.Value != null)
                {
                    values = new Dictionary<string, object>(set.Value.Count);
                    foreach (var property in set.Value)
                        values.Add(property.Key, property.Value?.Object);
                }
                result.Add(set.Key, values);
            }
            return result;
        }

        public static Dictionary<string, Dictionary<string, ProtoObject>> IfcPropertiesToProtoObjects(Dictionary<string, Dictionary<string, object>> properties)
        {
            if (properties == null)
                return null;

            var result = new Dictionary<string, Dictionary<string, ProtoObject>>(properties.Count);
            foreach (var set in properties)
            {
                Dictionary<string, ProtoObject> values = null;
                if (set.Value != null)
                {
                    values = new Dictionary<string, ProtoObject>(set.Value.Count);
                    foreach (var property in set.Value)
                        values.Add(property.Key, new ProtoObject(property.Value));
                }
                result.Add(set.Key, values);
            }
            return result;
        }
    }
}
