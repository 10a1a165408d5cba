using UnityEngine;
using System.Collections.Generic;
using Parse;


/// <summary>
/// Base class for storage, retrieval and update of loaded Parse objects.
/// </summary>
public class ParseClass
{
    /// <summary>
    /// The wrapped cloud record; every Get and Set goes through it.
    /// </summary>
    public ParseObject parseObject;

    /// <summary>
    /// Shared cache of one wrapper per ObjectId; the lookups in subclasses depend on a wrapper
    /// being created first.
    /// </summary>
    public static Dictionary<string, ParseClass> loadedParseObjects = new Dictionary<string, ParseClass>();

    public string ObjectId { get { return parseObject.ObjectId; } }

    /// <summary>
    /// Empty constructor
    /// </summary>
    public ParseClass()
    {

    }

    /// <summary>
    /// Basic constructor for all subclasses of ParseClass. Automatically adds itself to collection of loaded parse objects to ensure singleton pattern.
    /// </summary>
    /// <param name="parseObject"></param>
    public ParseClass(ParseObject parseObject)
    {
        this.parseObject = parseObject;
        // The newest wrapper for an id replaces any earlier one, so references still held to the
        // older wrapper are no longer the ones in the cache.
        if (!loadedParseObjects.ContainsKey(ObjectId))
        {
            loadedParseObjects.Add(ObjectId, this);
        }
        else
        {
            loadedParseObjects[ObjectId] = this;
        }
    }

    /// <summary>
    /// Reads the stored field; a missing key or an incompatible type is left to the Parse Get call.
    /// </summary>
    public T Get<T>(string propertyName)
    {
        return parseObject.Get<T>(propertyName);
    }

    /// <summary>
    /// Overwrites the key when present and adds it otherwise, so it can be used for both new and
    /// existing fields.
    /// </summary>
    public void Set<T>(string propertyName, T value)
    {
        if (parseObject.ContainsKey(propertyName)) { parseObject[propertyName] = value; } else { parseObject.Add(propertyName, value); }
    }

    public virtual void RegisterOnPropertyChanged(System.ComponentModel.PropertyChangedEventHandler method)
    {
        parseObject.PropertyChanged += method;
    }

    /// <summary>
    /// Two wrappers are equal when their ObjectIds match, whatever their subclass; GetHashCode is
    /// not overridden, so hashed collections do not follow this rule.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (!(obj is ParseClass)) return false;
        if ((obj as ParseClass).ObjectId != ObjectId) return false;
        return true;
    }
}
