/*
 * Builds a user object from an XML element by reflection. XmlToUser walks the element's children
 * and looks up the public EvravelUser property with the same name; fillProperty converts the
 * child's inner text through ConvertValue and assigns it. Only int, long, string and DateTime
 * properties are converted, chosen by the property type's Name; other types are logged and
 * skipped. Children with no matching property are also logged and skipped, so those properties
 * keep the values a new EvravelUser starts with.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using Evravel.Account;
using UnityEngine;


namespace Evravel
{
    public static class EvravelUtil
    { 
        public static Evravel.Account.User XmlToUser(XmlNode xmlNode)
        {
            var user = new EvravelUser();
            // The property list is read once per call and then searched linearly for each child
            // element.
            List<PropertyInfo> properties = new List<PropertyInfo>(typeof(EvravelUser).GetProperties());

            int childNodesCount = xmlNode.ChildNodes.Count;

            for (int i = 0; i < childNodesCount; i++)
            {
                XmlNode xmlvar = xmlNode.ChildNodes[i];
                string propertyName = xmlvar.Name;
                // Child element names must match EvravelUser property names exactly, with the same
                // case.
                PropertyInfo property = properties.Find((p) => string.Equals(propertyName, p.Name));
                if (property != null)
                {
                    fillProperty(user, property, xmlvar);
                }
                else
                {
                    Debug.LogError("propertyName NOT FOUND:" + propertyName);
                }

            }

            return user;
        }

        static void fillProperty(EvravelUser user, PropertyInfo pinfo, XmlNode node)
        {
            object obj;
            // When ConvertValue returns false, the property keeps the value the new EvravelUser
            // started with.
            if (ConvertValue(node.InnerText, pinfo.PropertyType, out obj))
            {
                pinfo.SetValue(user, obj);
            }
        }

        static bool ConvertValue(string str, System.Type type, out object val)
        {
            val = null;
            // The switch matches on the type's short Name, so a bool, an enum or a nullable int
            // (Name "Nullable`1") falls through to default and is not converted.
            switch (type.Name)
            {
                case "Int32":
                    {
                        // int.Parse throws FormatException on text such as "12a" or an empty
                        // element, and the exception propagates out of XmlToUser. long.Parse below
                        // behaves the same way.
                        val = int.Parse(str);
                        return true;
                    }
                case "String":
                    {
                        val = str;
                        return true;
                    }
                case "Int64":
                    {
                        val = long.Parse(str);
                        return true;
                    }
                case "DateTime":
                    {
                        // This returns true even when the text did not parse, because
                        // StringToDateTime falls back to a default value instead of failing.
                        val = StringToDateTime(str);
                        return true;
                    }
                default:
                    {
                        Debug.LogError(type.Name + ":" + str);
                        return false;
                    }
            }
        }


        private static System.DateTime StringToDateTime(string str)
        {
            //"2017-11-09T11:50:40.8018904+08:00"
            var temp = System.DateTime.TryParse(str, out var time);
            // TryParse uses the current culture. On text it cannot read, the method returns
            // default(DateTime), which is DateTime.MinValue, rather than throwing.
            if (temp)
                return time;
            return new System.DateTime();
        }
        private static T ToObject<T>(this XmlDocument xml) where T : class, new()
        {
            System.Type type1 = typeof(T);
            FieldInfo[] field = type1.GetFields();
            PropertyInfo[] pro = type1.GetProperties();

            T t = new T();
            return t;
        }
    }
}
