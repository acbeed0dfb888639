/*
 * Wraps a parsed JSON object, held as an IDictionary of Hashtables, ArrayLists and scalars, behind
 * typed Put and Get calls. Put overloads replace or add one key, turning encodable objects and
 * lists into plain dictionaries and ArrayLists. Scalar Get overloads return false when the wrapper
 * is invalid or the key is missing, and otherwise parse the stored value's ToString. The
 * Get*-with-default methods turn a false result into the default. Entity getters hand sub-objects
 * to IJSONEntity.PopulateFromJSON and pick concrete types from a "_t" type name or from a factory
 * keyed by "__type".
 */
using System;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;

public class JSONWrapper : IJSONEncodable, IJSONEntity
{
	#region Variables
	/// <summary>
	/// Null marks an invalid wrapper, which IsValid reports and every Get checks before reading.
	/// </summary>
	public IDictionary data;

    public delegate IJSONEntity GetDefaultEntity();
    /// <summary>
    /// AddFactory uses Dictionary.Add, so registering the same key twice throws.
    /// </summary>
    private static Dictionary<string, GetDefaultEntity> factorys = new Dictionary<string, GetDefaultEntity>();
    public static void AddFactory(string key, GetDefaultEntity factory)
    {
        factorys.Add(key, factory);
    }
	#endregion Variables

	#region Constructors
	/// <summary>
	/// Parses "{}" so a default wrapper starts as an empty, valid object.
	/// </summary>
	public JSONWrapper() : this("{}") {}
	public JSONWrapper(IDictionary json)
	{
		data = json;
	}
	public JSONWrapper(string json)
	{
		// Parse the string into a bunch of hashtables and arraylists.
		data = (IDictionary)MiniJSON.jsonDecode(json);
		// A failed decode leaves data null, which makes IsValid false.
		data = MiniJSON.lastDecodeSuccessful() ? data : null;		
	}
	#endregion Constructors
	
	#region Operators
	/// <summary>
	/// Lets a JSON string be used wherever a JSONWrapper is expected, parsing it on conversion.
	/// </summary>
	public static implicit operator JSONWrapper(string json)
	{
		return new JSONWrapper(json);
	}
	#endregion Operators
	
	#region Methods
	public bool IsValid()
	{
		return data != null;
	}
	
	public void Put(string name, float target)
	{
		// Each Put overwrites an existing key and adds a missing one.
		if(data.Contains(name)) { data[name]=target; }
		else { data.Add(name,target); }
	}
	
	public void Put(string name, long target)
	{
		if(data.Contains(name)) { data[name]=target; }
		else { data.Add(name,target); }
	}
	
	public void Put(string name, bool target)
	{
		if(data.Contains(name)) { data[name]=target; }
		else { data.Add(name,target); }
	}
	
	public void Put(string name, int target)
	{
 		if(data.Contains(name)) { data[name]=target; }
		else { data.Add(name,target); }
	}
	
	public void Put(string name, string target)
	{
        // A null string is skipped, so any earlier value under the key stays in place.
        if (target == null)
            return;
		if(data.Contains(name)) { data[name]=target; }
		else { data.Add(name,target); }
	}
	
	public void Put(string name, IJSONEncodable target)
	{
        if (target == null)
            return;
		// The object is encoded to text and decoded back, so it is stored as plain dictionaries
		// and lists in the same shape as parsed input.
		if(data.Contains(name)) { data[name]=MiniJSON.jsonDecode(target.ConvertToJSON()); }
		else { data.Add(name,MiniJSON.jsonDecode(target.ConvertToJSON())); }
	}
	
	public void Put<T>(string name, List<T> target) where T : IJSONEncodable
	{
		ArrayList jsonList = new ArrayList();
		target.ForEach(obj => jsonList.Add(MiniJSON.jsonDecode(obj.ConvertToJSON())));
		if(data.Contains(name)) { data[name]=jsonList; }
		else { data.Add(name,jsonList); }
	}
    public void PutEnumList<U>(string name, List<U> target)
    {
        ArrayList jsonList = new ArrayList();
        // Enum values are stored by name, which GetEnumList matches on when reading.
        target.ForEach(obj => jsonList.Add(obj.ToString()));
        if (data.Contains(name)) { data[name] = jsonList; }
        else { data.Add(name, jsonList); }
    }

	public void Put(string name, int[] target)
	{
		ArrayList jsonList = new ArrayList();	
		foreach(int val in target)
		{
			jsonList.Add(val);
		}
		
		if(data.Contains(name)) { data[name]=jsonList; }
		else { data.Add(name,jsonList); }
	}
	
	/// <summary>
	/// Flattens the grid row by row and does not store its dimensions. A 2x3 grid becomes six
	/// entries ordered [0,0], [0,1], [0,2], [1,0], [1,1], [1,2].
	/// </summary>
	public void Put<T>(string name, T[,] target) where T : IJSONEncodable
	{
		ArrayList jsonList = new ArrayList();
		for(int i=0; i<target.GetLength(0); ++i)
			for(int j=0; j<target.GetLength(1); ++j)
				jsonList.Add(MiniJSON.jsonDecode(target[i,j].ConvertToJSON()));	

		if(data.Contains(name)) { data[name]=jsonList; }
		else { data.Add(name,jsonList); }
	}
	
	public void Put(string name, List<int> target)
	{
		ArrayList jsonList = new ArrayList();
		target.ForEach(obj => jsonList.Add(obj));
		if(data.Contains(name)) { data[name]=jsonList; }
		else { data.Add(name,jsonList); }
	}
	#endregion Collection Methods
	
	#region Get Methods
    public bool Get(string name, ref bool target)
    {
        if (!IsValid() || !data.Contains(name))
            return false;

        // Parses the stored value's text. A boxed true prints "True", which bool.TryParse accepts
        // because it ignores case. On a failed parse TryParse sets target to false.
        return bool.TryParse(data[name]?.ToString(), out target);

    }

    /// <summary>
    /// Retrieves an enum value from the JSON object by name,
    /// and converts it to its enum representation.
    /// </summary>
    public T GetEnum<T>(string name, T defaultVal) 
    {
        // Reads the member name as text, using the default's name when the key is absent. A name
        // that matches no member returns defaultVal.
        string storedName = GetString(name, defaultVal.ToString());

        Array values = Enum.GetValues(typeof(T));
        foreach(Enum val in values)
        {
            if(val.ToString() == storedName)
                return (T)Enum.Parse(typeof(T), val.ToString());
        }

        return defaultVal;
    }

    public bool GetBool(string name, bool defaultVal)
    {
        bool target = defaultVal;
        // The reassignment is needed because TryParse overwrites target on failure, so a key with
        // unparsable text would otherwise yield false instead of defaultVal. The int, long and
        // float wrappers below follow the same pattern.
        if (!Get(name, ref target))
            target = defaultVal;
        return target;
    }

	public bool Get(string name, ref string target)
	{
        if (!IsValid() || !data.Contains(name))
            return false;

        // A stored null sets target to null and still returns true, so GetString then returns null
        // rather than the default. Text is passed through DecodeHtmlChars.
        target = data[name] == null ? null : data[name].ToString().DecodeHtmlChars();
		
		return true;
    }
    public string GetString(string name)
    {
        return GetString(name, string.Empty);
    }
    public string GetString(string name, string defaultVal)
    {
        string target = defaultVal;
        if (!Get(name, ref target))
            target = defaultVal;
        return target;
    }

	public bool Get(string name, ref int target)
	{
        if (!IsValid() || !data.Contains(name))
			return false;
		
        return int.TryParse(data[name]?.ToString(), out target);
    }

    public JSONWrapper GetJson(string name)
    {
        JSONWrapper target = new JSONWrapper();
        // Yields null when the wrapper is invalid or the key is missing.
        if (!Get(name, ref target))
            target = null;
        return target;
    }

    public int GetInt(string name)
    {
        return GetInt(name, 0);
    }

    public int GetInt(string name, int defaultVal)
    {
        int target = defaultVal;
        if (!Get(name, ref target))
            target = defaultVal;
        return target;
    }

    public bool Get(string name, ref long target)
    {
        if (!IsValid() || !data.Contains(name))
            return false;

        return long.TryParse(data[name]?.ToString(), out target);
    }

    public long GetLong(string name, long defaultVal)
    {
        long target = defaultVal;
        if (!Get(name, ref target))
            target = defaultVal;
        return target;
    }
	
	public bool Get(string name, ref double target)
	{
        if (!IsValid() || !data.Contains(name))
			return false;
		
        return double.TryParse(data[name]?.ToString(), out target);
	}
	
	public bool Get(string name, ref float target)
	{
        if (!IsValid() || !data.Contains(name))
			return false;
		
        // The overloads without a format provider parse with the current culture.
        return float.TryParse(data[name]?.ToString(), out target);
	}
	
	public bool Get(string name, ref decimal target)
	{
        if (!IsValid() || !data.Contains(name))
			return false;
		
        return decimal.TryParse(data[name]?.ToString(), out target);
	}

    public float GetFloat(string name, float defaultVal)
    {
        float target = defaultVal;
        if (!Get(name, ref target))
            target = defaultVal;
        return target;
    }

    public bool Get(string name, ref List<JSONWrapper> target)
    {
        if (!IsValid() || !data.Contains(name))
            return false;

        ArrayList list = (ArrayList)data[name];
        target = new List<JSONWrapper>();
        
		for(int i=0; i<list.Count; ++i)
        {
		    // A non-object element gives null through the as cast, so its wrapper is created with
		    // null data and is invalid.
		    target.Add(new JSONWrapper(list[i] as IDictionary));
        }
    
        return true;
	}
	
    public bool GetEnumList<T>(string name, ref List<T> target)
    {
        if (!IsValid() || !data.Contains(name))
            return false;

        ArrayList list = (ArrayList)data[name];
        target = new List<T>();

        for (int i = 0; i < list.Count; ++i)
        {
            Array values = Enum.GetValues(typeof(T));
            foreach (Enum val in values)
            {
                // Elements whose text matches no member name are dropped, so the result can be
                // shorter than the stored list.
                if (val.ToString() == list[i].ToString())
                {
                    target.Add((T)Enum.Parse(typeof(T), val.ToString()));
                }
            }
        }

        return true;
    }

	public bool Get(string name, ref List<string> target)
	{
        if (!IsValid() || !data.Contains(name))
			return false;
		
		ArrayList list = (ArrayList)data[name];
		target = new List<string>();
		
		for(int i=0; i<list.Count; ++i)
		{
		   target.Add((string)list[i]);
		}
		return true;			
	}
	
	public bool Get(string name, ref List<int> target)
	{
        if (!IsValid() || !data.Contains(name))
			return false;
		
		ArrayList list = (ArrayList)data[name];
		target = new List<int>();
		
		for(int i=0; i<list.Count; ++i)
		{
		   // Each element is parsed from its text, and a non-numeric entry makes int.Parse throw.
		   target.Add(int.Parse(list[i].ToString()));
		}
		return true;			
	}

	public bool Get(string name, ref List<float> target)
	{
        if (!IsValid() || !data.Contains(name))
			return false;
		
		ArrayList list = (ArrayList)data[name];
		target = new List<float>();
		
		for(int i=0; i<list.Count; ++i)
		{
		   target.Add(float.Parse(list[i].ToString()));
		}
		return true;			
	}

	public bool Get(string name, ref JSONWrapper target)
	{
        if (!IsValid() || !data.Contains(name))
			return false;
		
		// The wrapper shares the nested dictionary instead of copying it, so Puts through it
		// change this object's data too.
		target = new JSONWrapper((IDictionary)data[name]);
		
		return true;
	}

	public bool Get<T>(string name, ref T target) where T : IJSONEntity
	{
		JSONWrapper json = null;
		if(Get(name, ref json))
		{
			// Fills the caller's existing object, so target must already be an instance.
			target.PopulateFromJSON(json);
			return true;
		}
		return false;
	}
	
    public bool Get<T>(string name, T target) where T : IJSONEntity
    {
        JSONWrapper json = null;
        if (Get(name, ref json))
        {
            target.PopulateFromJSON(json);
            return true;
        }
        return false;
    }

	public bool Get<T>(string name, ref List<T> target) where T : IJSONEntity, new()
	{
        if (!IsValid() || !data.Contains(name))
			return false;

		List<JSONWrapper> jsonList = new List<JSONWrapper>();
		if(Get(name, ref jsonList))
		{
			for(int i=0; i<jsonList.Count; ++i)
			{
                T entity;
                string classType = jsonList[i].GetString("_t", string.Empty);
                // A "_t" entry names a concrete type for Type.GetType. It is used only if that
                // type is assignable to T. For example, with T as Shape and "_t" naming a subclass
                // Circle, a Circle is created, and an unknown or unrelated name falls back to new
                // T().
                Type type = classType.Length > 0 ? Type.GetType(classType) : null;
                if (type != null && typeof(T).IsAssignableFrom(type))
                {
                    entity = (T)Activator.CreateInstance(type);
                }
                else
                {
                    entity = new T();
                }

                entity.PopulateFromJSON(jsonList[i]);
				target.Add(entity);
			}
			return true;
		}
		return false;
	}
	
	public IJSONEntity[] Get(string name, Type t)
	{
        if (!IsValid() || !data.Contains(name))
			return null;
			
		List<JSONWrapper> jsonList = new List<JSONWrapper>();
		if(Get(name, ref jsonList))
		{
			int count = jsonList.Count;
            // The array is typed as t. The as cast gives an IJSONEntity[] when t is a class
            // implementing IJSONEntity, and each element is created with t's parameterless
            // constructor.
            IJSONEntity[] retVal = Array.CreateInstance(t, count) as IJSONEntity[];
			for(int i=0; i<count; ++i)
			{
                retVal[i] = Activator.CreateInstance(t) as IJSONEntity;
				retVal[i].PopulateFromJSON(jsonList[i]);
			}
			return retVal;
		}
		return null;
	}
	
	public bool Get(string name, ref IJSONEntity[] target)
	{
        if (!IsValid() || !data.Contains(name))
			return false;
			
		List<JSONWrapper> jsonList = new List<JSONWrapper>();
		if(Get(name, ref jsonList))
		{
			int count = jsonList.Count;
			// Populates the caller's existing elements only when the stored list has exactly
			// target.Length entries. Otherwise it returns false and touches nothing.
			if(count == target.Length)
			{
				for(int i=0; i<count; ++i)
				{
					target[i].PopulateFromJSON(jsonList[i]);
				}
				
				return true;
			}
			return false;
		}
		return false;
	}

	public bool Get(string name, ref int[] target)
	{
        if (!IsValid() || !data.Contains(name))
			return false;
			
		List<int> jsonList = new List<int>();
		if(Get(name, ref jsonList))
		{
			for(int i=0; i<jsonList.Count; ++i)
			{
				// Copies into the caller's array, which must be at least as long as the stored
				// list.
				target[i] = jsonList[i];
			}
			return true;
		}
		return false;
	}
	
	public bool Get<T>(string name, ref T[] target) where T : IJSONEntity, new()
	{
        if (!IsValid() || !data.Contains(name))
			return false;
			
		List<JSONWrapper> jsonList = new List<JSONWrapper>();
		if(Get(name, ref jsonList))
		{
			for(int i=0; i<jsonList.Count; ++i)
			{
				T obj = target[i];
				// Fills the existing elements of target in place, so every slot up to the stored
				// count must hold an object.
				obj.PopulateFromJSON(jsonList[i]);
			}
			return true;
		}
		return false;
	}
	#endregion Get Methods

    #region Dictionaries
    public Dictionary<string, T> GetDictionary<T>(string name) where T : IJSONEntity, new()
    {
        IDictionary obj = GetObject(name);
        if (obj == null) return null;

        Dictionary<string, T> dict = new Dictionary<string, T>();
        foreach (string key in obj.Keys)
        {
            T jo = new T();
            // Every value in the stored object must itself be an object. Each one is read into a
            // fresh T under its key.
            jo.PopulateFromJSON(new JSONWrapper((IDictionary)obj[key]));
            dict.Add(key, jo);
        }

        return dict;
    }
    #endregion

    #region Objects & Custom types
    public T Get<T>(string name) where T : IJSONEntity, new()
    {
        JSONWrapper json = null;
        if (Get(name, ref json))
        {
            T obj = new T();
            obj.PopulateFromJSON(json);
            return obj;
        }
        // A missing key or invalid wrapper yields default(T), which is null for class types.
        return default(T);
    }

    public T Get<T>(string name, Dictionary<string, GetDefaultEntity> factorys) where T : IJSONEntity
    {
        if (!IsValid() || !data.Contains(name))
            return default(T);

        IDictionary obj = GetObject(name);
        if (obj == null) return default(T);

        return ToCustomeType<T>(obj, factorys);
    }

    private T ToCustomeType<T>(IDictionary obj, Dictionary<string, GetDefaultEntity> factorys) where T : IJSONEntity
    {
        // The type is read from "__type", which is a separate key from the "_t" used by the list
        // getter above. A missing "__type" looks up the empty string, so a factory registered
        // under "" serves untyped objects.
        string typeName = GetCustomType(obj) ?? string.Empty;

        GetDefaultEntity getEntityFactory = factorys.ContainsKey(typeName) ? factorys[typeName] : null;
        if (getEntityFactory == null)
        {
            return default(T);
        }

        // The factory supplies the instance, and the cast to T throws if it returns an unrelated
        // entity type.
        IJSONEntity result = getEntityFactory();
        result.PopulateFromJSON(new JSONWrapper(obj));
        return (T)result;
    }

    public List<T> GetList<T>(string name) where T : IJSONEntity, new()
    {
        if (!IsValid() || !data.Contains(name))
            return null;

        ArrayList arrayList = GetList(name);
        if (arrayList == null)
            return null;

        List<T> list = new List<T>();
        for (int i = 0; i < arrayList.Count; i++)
        {
            T jo = new T();
            jo.PopulateFromJSON(new JSONWrapper((IDictionary)arrayList[i]));
            // Entries are read with new T() regardless of any type field in them.
            if (jo != null)
                list.Add(jo);
        }
        return list;
    }

    public List<T> GetList<T>(string name, Dictionary<string, GetDefaultEntity> factorys) where T : IJSONEntity
    {
        if (!IsValid() || !data.Contains(name))
            return null;

        ArrayList arrayList = GetList(name);
        if (arrayList == null)
            return null;

        List<T> list = new List<T>();
        for (int i = 0; i < arrayList.Count; i++)
        {
            T jo = ToCustomeType<T>((IDictionary)arrayList[i], factorys);
            // Entries whose type has no factory come back as default and, for class types, are
            // skipped. The result can therefore be shorter than the stored array.
            if (jo != null)
                list.Add(jo);
        }
        return list;
    }

    private IDictionary GetObject(string key)
    {
        if (!IsValid() || !data.Contains(key))
            return null;
        // Throws if the stored value is present but is not an object. GetList below does the same
        // for non-arrays.
        return (IDictionary)data[key];
    }

    private ArrayList GetList(string key)
    {
        if (!IsValid() || !data.Contains(key))
            return null;
        return (ArrayList)data[key];
    }

    private string GetCustomType(IDictionary obj)
    {
        return obj.Contains("__type") ? (string)obj["__type"] : null;
    }
    #endregion

    #region Util
    public override string ToString()
    {
        // Encodes the whole current tree, including values added by Put.
        return MiniJSON.jsonEncode(data);
    }
    public static string JSONEncode(string target)
    {
        return MiniJSON.jsonEncode(target);
    }
	#endregion Util

	#region IJSONEncodable
	public string ConvertToJSON()
	{
		// Put(name, IJSONEncodable) calls this, so a nested wrapper is stored by encoding its data
		// to text and decoding it again.
		return ToString();	
	}
	#endregion IJSONEncodable

	#region IJsonEntity
	public void PopulateFromJSON(JSONWrapper json)
	{
		// Takes over the other wrapper's dictionary by reference, so both wrappers then see the
		// same changes.
		data = json.data;
	}
	#endregion IJsonEntity
}
