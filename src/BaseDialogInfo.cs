/*
 * Builds a "CreateDialog" MessageParams from a dialog description by reflection. Each public
 * property marked with DialogParameterAttribute is copied into the message under the attribute's
 * Name. Subclasses only declare marked properties and inherit this method, so Prefab is sent under
 * the key "Prefab" alongside whatever they add.
 */
using System;
using System.Reflection;
using UnityEngine;




[AttributeUsage(AttributeTargets.Property)]
public class DialogParameterAttribute : System.Attribute
{

    public readonly string Name;
	public DialogParameterAttribute(string parameterName) {
		Name = parameterName;
    }

}

public abstract class BaseDialogInfo
{
    public const string PREFAB = "Prefab";

    protected BaseDialogInfo(){}

    [DialogParameter(PREFAB)]
    public GameObject Prefab { get; set; }

    public virtual MessageParams CreateMessage()
    {
        MessageParams newMessage = new MessageParams();
        newMessage.message = "CreateDialog";

        // GetType returns the runtime subclass, so the marked properties that subclasses declare
        // are picked up here, not just Prefab.
        Type t = this.GetType();
        PropertyInfo[] pInfo = t.GetProperties();

        foreach( PropertyInfo pi in pInfo)
        {
                if (System.Attribute.IsDefined(pi, typeof(DialogParameterAttribute)))
                {
                    DialogParameterAttribute attr = (DialogParameterAttribute)System.Attribute.GetCustomAttribute(pi, typeof(DialogParameterAttribute));
                    newMessage[attr.Name] = pi.GetValue(this, null);
                }
        }


        return newMessage;

    }

}
