/*
 * Holds one saved menu state: a MenuIdentifier with menu and scene names, plus a string-keyed
 * dictionary of values that typed getters read back. Constructors copy the incoming dictionary, so
 * the object never shares its map with the caller. The getters differ on failure: get<T> returns
 * default for a missing key or a wrong type, while the direct-cast getters return a fallback for a
 * missing key but throw InvalidCastException when the stored type differs.
 */
using System.Collections.Generic;
using Valtelor.Services.Responses.Common;
using Playfield;

public class BackStackObject{
	
	public Dictionary<string, object> stateData;
    
    public MenuIdentifier menuIdentifier { get; private set; }

	public BackStackObject() : this(null, null){	}
	
	public BackStackObject(MenuIdentifier MenuName) : this(MenuName, null) {	}
	
    /// <summary>
    /// Null arguments become a fresh MenuIdentifier and an empty dictionary, so MenuName and add
    /// work on any object built here.
    /// </summary>
    public BackStackObject(MenuIdentifier MenuName, Dictionary<string, object> StateData ) {
        if (MenuName != null) {
            menuIdentifier = MenuName;
        } else {
            menuIdentifier = new MenuIdentifier();
        }
        if (StateData != null) {
            stateData = new Dictionary<string, object>(StateData);
        } else {
            stateData = new Dictionary<string, object>();
        }
    }

    /// <summary>
    /// The dictionary is copied but menuIdentifier is shared, so setting MenuName on the copy also
    /// changes the original. A null stateData stays null, which get&lt;T&gt; repairs.
    /// </summary>
    public BackStackObject(BackStackObject other){
        if (other.stateData != null) {
            stateData = new Dictionary<string, object>(other.stateData);
        }
        menuIdentifier = other.menuIdentifier;
	}
    
    public string MenuName
    {
        get
        {
            return menuIdentifier.menuName;
        }
        set
        {
            menuIdentifier.menuName = value;
        }
    }
    public string SceneName
    {
        get
        {
            return menuIdentifier.sceneName;
        }
        set
        {
            menuIdentifier.sceneName = value;
        }
    }
    public void add(string Key, object Value)
    {
        // Dictionary.Add throws ArgumentException if the key already exists.
        stateData.Add(Key, Value);
    }

    public T get<T>(string Key) {
        T retVal = default(T);
        if (stateData == null) {
            stateData = new Dictionary<string, object>();
        }
        // The is check turns a type mismatch into default: a boxed int 5 read through get<float>
        // yields 0, not 5.
        if (stateData.ContainsKey(Key) && stateData[Key] is T) {
            retVal = (T)stateData[Key];
        }
        return retVal;
    }
	
	public string getString(string Key){
		object obj = new object();
        
        if (stateData.TryGetValue(Key, out obj))
		{
			return (obj as string);
		}
		
		return null;
	}
	
	public int getInt(string Key){
		object obj = new object();
        
        if (stateData.TryGetValue(Key, out obj))
		{
			// Unboxing needs the exact type, so a stored long or float here throws
			// InvalidCastException instead of converting.
			return (int)obj;	
		}
		
		return 0;
	}
	
	public float getFloat(string Key){
		object obj = new object();
        
        if (stateData.TryGetValue(Key, out obj))
		{
			return (float)obj;	
		}
		
		return 0.0f;
	}
	
	public double getDouble(string Key){
		object obj = new object();
        
        if (stateData.TryGetValue(Key, out obj))
		{
			return (double)obj;	
		}
		
		return 0.0;
	}

	public ProfileResponse getProfileResponse(string Key){
		object obj = new object();
        
		if(stateData.TryGetValue(Key, out obj))
		{
			return (obj as ProfileResponse);
		}
		
		return null;
	}

	public ProfileInfoResponse getProfileInfo(string Key){
		object obj = new object();
        
		if(stateData.TryGetValue(Key, out obj))
		{
			return (obj as ProfileInfoResponse);
		}
		
		return null;
	}
    
    public ProfileInfoData getProfileInfoData(string Key){
		object obj = new object();
        
		if(stateData.TryGetValue(Key, out obj))
		{
			return (obj as ProfileInfoData);
		}
		
		return null;
	}
	
	//For Friend Lists
	public ConnectionListResponse getConnectionListResponse(string Key){
		object obj = new object();
        
		if(stateData.TryGetValue(Key, out obj))
		{
			return (obj as ConnectionListResponse);
		}
		
		return null;
	}
	//For Friend Lists
	public List<ConnectionResponse> getConnectionList(string Key){
		object obj = new object();
        
		if(stateData.TryGetValue(Key, out obj))
		{
			return (obj as List<ConnectionResponse>);
		}
		
		// A missing key gives an empty list, but a value of another type gives null through the as
		// cast.
		return new List<ConnectionResponse>();
	}
    
    public UnityEngine.Vector2 getVector2(string Key){
        object obj = new object();
        
        if(stateData.TryGetValue(Key, out obj))
        {
            return ((UnityEngine.Vector2)obj);
        }
        
        return new UnityEngine.Vector2(0.0f, 0.0f);
    }
    
    public bool getBool(string Key){
        object obj = new object();
        
        if(stateData.TryGetValue(Key, out obj))
        {
            return ((bool)obj);
        }
        
        return false;
    }
}
