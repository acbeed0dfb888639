/*
 * Converts objects to and from nested Hashtable/ArrayList trees by reflection. Only public
 * properties and fields that carry JSONAttribute take part. ToJSON walks an object's properties
 * and then its fields, and passes each value to UnMap. UnMap writes scalars and enum names
 * directly and recurses through ToJSON for lists and nested classes. FromJSON reads the same shape
 * back into an existing instance: it creates new List and nested-class instances and fills them
 * recursively, so any type it reaches needs a public parameterless constructor.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class JSONMapper
{
	public JSONMapper() { }
    /// <summary>
    /// Writes one member into target under its member name. Null values are skipped, so the key is
    /// simply absent. Enums are stored as their name string. List&lt;&gt; members become an
    /// ArrayList of nested tables, and other reference types except string become one nested table. Among other
    /// value types only int and float are written.
    /// </summary>
    private static void UnMap(Hashtable target, object item, object fieldValue, string fieldName, Type fieldType)
	{
        if (fieldValue == null)
            return;
        if(fieldType.IsEnum)
        {
            target.Add(fieldName, fieldValue.ToString());
        }
        else if (fieldType.IsGenericType)
        {
            if (fieldType.GetGenericTypeDefinition() == typeof(List<>))
            {
                ArrayList list = new ArrayList();
                // Each element goes through ToJSON, so list items are written as their attributed
                // members, one table per element.
                foreach (var element in fieldValue as ICollection)
                {
                    list.Add(ToJSON(element));
                }
                target.Add(fieldName, list);
            }
        }
        else if (fieldType.IsClass && fieldType != typeof(string))
        {
            target.Add(fieldName, ToJSON(fieldValue));
        }
        else
        {
            // Matches on the CLR type name in lower case, so int arrives here as "int32" and float
            // as "single". The "int" and "float" labels are never produced by Type.Name.
            switch (fieldType.Name.ToLower())
            {
                case "string":
                    target.Add(fieldName, (string)fieldValue);
                    break;
                case "int32":
                case "int":
                    target.Add(fieldName, (int)fieldValue);
                    break;
                case "float":
                case "single":
                    target.Add(fieldName, (float)fieldValue);
                    break;
            }
        }
    }
    /// <summary>
    /// Uses reflection to populate <paramref name="item"/> with the provided 
    /// JSON data, for members marked with the JSON attribute. For IList members it creates a new List of the correct type.
    /// </summary>
    public static void FromJSON(IDictionary json, object item)
    {
        PropertyInfo[] props = item.GetType().GetProperties();
        foreach (PropertyInfo prop in props)
        {
            // The attribute test compares exact types, so an attribute that derives from
            // JSONAttribute does not mark a member.
            bool hasAttr = false;
            object[] attributes = prop.GetCustomAttributes(true);
            foreach (Attribute attr in attributes)
            {
                if (attr.GetType() == typeof(JSONAttribute))
                {
                    hasAttr = true;
                    break;
                }
            }

            if (!hasAttr)
            {
                continue;
            }

            // A marked member whose key is absent is reset with null instead of keeping its
            // earlier value.
            if (!json.Contains(prop.Name))
            {
                prop.SetValue(item, null, null);
                continue;
            }

            if (prop.PropertyType.IsGenericType)
            {
                Debug.Log("generic found" + prop.PropertyType.GetGenericTypeDefinition());
                if (prop.PropertyType.GetGenericTypeDefinition() == typeof(List<>))
                {
                    // A fresh list replaces whatever the property held. Each ArrayList entry must
                    // be an IDictionary, and it is read into a new element built with the element
                    // type's parameterless constructor.
                    IList list = Activator.CreateInstance(prop.PropertyType) as IList;
                    foreach (object elementJson in (ArrayList)json[prop.Name])
                    {
                        object element = Activator.CreateInstance(prop.PropertyType.GetGenericArguments()[0]);
                        FromJSON((IDictionary)elementJson, element);
                        list.Add(element);
                    }
                    prop.SetValue(item, list, null);
                }
            }
            else if (prop.PropertyType.IsClass && prop.PropertyType != typeof(string))
            {
                // Nested class values are rebuilt recursively from their own sub-table. The stored
                // value must be an IDictionary, otherwise the cast throws.
                object nested = Activator.CreateInstance(prop.PropertyType);
                FromJSON((IDictionary)json[prop.Name], nested);
                prop.SetValue(item, nested, null);
            }
            else if (prop.PropertyType.IsEnum)
            {
                // Enums are read back from their name string, matching what UnMap writes. For
                // example, a stored "Red" parses to the member Red, and an unknown name makes
                // Enum.Parse throw.
                prop.SetValue(item, Enum.Parse(prop.PropertyType, (string)json[prop.Name]), null);
            }
            else
            {
                switch (prop.PropertyType.Name.ToLower())
                {
                    case "string":
                        prop.SetValue(item, (string)json[prop.Name], null);
                        break;
                    case "int32":
                    case "int":
                        // This cast unboxes, so the stored object must be a boxed int exactly. A
                        // boxed long or double throws InvalidCastException. The float case below
                        // has the same rule.
                        prop.SetValue(item, (int)json[prop.Name], null);
                        break;
                    case "float":
                    case "single":
                        prop.SetValue(item, (float)json[prop.Name], null);
                        break;
                }
            }
        }

        // Fields get the same treatment as the properties above, and are processed after all
        // properties.
        FieldInfo[] fields = item.GetType().GetFields();
        foreach (FieldInfo fieldInfo in fields)
        {
            bool hasAttr = false;
            object[] attributes = fieldInfo.GetCustomAttributes(true);
            foreach (Attribute attr in attributes)
            {
                if (attr.GetType() == typeof(JSONAttribute))
                {
                    hasAttr = true;
                    break;
                }
            }

            if (!hasAttr)
            {
                continue;
            }

            if (!json.Contains(fieldInfo.Name))
            {
                fieldInfo.SetValue(item, null);
                continue;
            }

            if (fieldInfo.FieldType.IsGenericType)
            {
                Debug.Log("generic found" + fieldInfo.FieldType.GetGenericTypeDefinition());
                if (fieldInfo.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                {
                    IList list = Activator.CreateInstance(fieldInfo.FieldType) as IList;
                    foreach (object elementJson in (ArrayList)json[fieldInfo.Name])
                    {
                        object element = Activator.CreateInstance(fieldInfo.FieldType.GetGenericArguments()[0]);
                        FromJSON((IDictionary)elementJson, element);
                        list.Add(element);
                    }
                    fieldInfo.SetValue(item, list);
                }
            }
            else if (fieldInfo.FieldType.IsClass && fieldInfo.FieldType != typeof(string))
            {
                object nested = Activator.CreateInstance(fieldInfo.FieldType);
                FromJSON((IDictionary)json[fieldInfo.Name], nested);
                fieldInfo.SetValue(item, nested);
            }
            else if (fieldInfo.FieldType.IsEnum)
            {
                fieldInfo.SetValue(item, Enum.Parse(fieldInfo.FieldType, (string)json[fieldInfo.Name]));
            }
            else
            {
                switch(fieldInfo.FieldType.Name.ToLower())
                {
                    case "string":
                        fieldInfo.SetValue(item, (string)json[fieldInfo.Name]);
                    break;
                    case "int32":
                    case "int":
                        fieldInfo.SetValue(item, (int)json[fieldInfo.Name]);
                    break;
                    case "float":
                    case "single":
                        fieldInfo.SetValue(item, (float)json[fieldInfo.Name]);
                    break;
                }
            }
        }
	}

    /// <summary>
    /// Convenience overload that builds a T with its parameterless constructor, fills it in place
    /// and returns it.
    /// </summary>
    public static T FromJSON<T>(IDictionary json) where T : new()
    {
        T ret = new T();
        FromJSON(json, ret);
        return ret;
    }

    public static Hashtable ToJSON(object item)
    {
        // The result has one key per attributed member whose value is not null. Null members are
        // left out, so FromJSON later resets them through its missing-key branch.
        Hashtable o = new Hashtable();

        PropertyInfo[] props = item.GetType().GetProperties();
        foreach (PropertyInfo prop in props)
        {
            object[] attributes = prop.GetCustomAttributes(true);
            foreach (Attribute attr in attributes)
            {
                if (attr.GetType() == typeof(JSONAttribute))
                {
                    // The break stops a member with several attributes from being written twice. A
                    // second Hashtable.Add of the same key would throw.
                    UnMap(o, item, prop.GetValue(item, null), prop.Name, prop.PropertyType);
                    break;
                }
            }
        }

        FieldInfo[] fields = item.GetType().GetFields();
        foreach (FieldInfo field in fields)
        {
            object[] attributes = field.GetCustomAttributes(true);
            foreach (Attribute attr in attributes)
            {
                if (attr.GetType() == typeof(JSONAttribute))
                {
                    UnMap(o, item, field.GetValue(item), field.Name, field.FieldType);
                    break;
                }
            }
        }

        return o;
    }
}
