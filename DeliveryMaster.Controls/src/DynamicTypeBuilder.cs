/*
 * Creates an object of a type built at runtime. DynamicType defines the type and its properties,
 * the type is created, an instance is made with its default constructor, and each value is set
 * through reflection. The XML overload reads the property names and values from "property"
 * elements and types every property as string.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using System.Xml.Linq;

namespace DeliveryMaster.Controls
{
    public class DynamicTypeBuilder
    {
        public static object CreateInstance(string typeName, Dictionary<string, Type> propertyInfo, Dictionary<string, object> propertyValues)
        {
            // On first use, the shared dynamic assembly and module are set up before any type is
            // defined.
            if ((Assembly)DynamicType.asmBuilder == null)
            {
                DynamicType.GenerateAssemblyAndModule();
            }

            TypeBuilder typeBuilder = DynamicType.CreateType(DynamicType.modBuilder, typeName);

            foreach (KeyValuePair<string, Type> pair in propertyInfo)
            {
                DynamicType.CreateProperty(typeBuilder, pair.Key, pair.Value);
            }

            Type type = typeBuilder.CreateType();

            object instance = Activator.CreateInstance(type);

            foreach (KeyValuePair<string, object> pair in propertyValues)
            {
                // Each value key must match a defined property whose type accepts the value, or
                // InvokeMember throws.
                type.InvokeMember(pair.Key, BindingFlags.SetProperty, null, instance, new object[] { pair.Value }); 
            }

            return instance;
        }

        public static object CreateInstance(string typeName, XElement propertyStructure, string valueProp)
        {
            Dictionary<string, Type> props = new Dictionary<string, Type>();
            Dictionary<string, object> values = new Dictionary<string, object>();

            foreach (var prop in propertyStructure.Descendants("property"))
            {
                // Descendants finds "property" elements at any depth. The first element with a
                // given name wins and later duplicates are skipped. Every element needs a "name"
                // attribute and an attribute named by valueProp, or reading Value fails on null.
                if (!props.ContainsKey(prop.Attribute("name").Value) && !values.ContainsKey((prop.Attribute("name").Value)))
                {
                    props.Add(prop.Attribute("name").Value, typeof(string));

                    values.Add(prop.Attribute("name").Value, prop.Attribute(valueProp).Value);
                }
            }

            return DynamicTypeBuilder.CreateInstance(typeName, props, values);
        }

    }
}
