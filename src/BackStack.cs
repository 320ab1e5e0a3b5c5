/*
 * Keeps a stack of saved menu states in two parallel lists, one of menu names and one of
 * BackStackObject copies; add pushes onto both, and the other methods read or remove from the top.
 * Count and the read methods use only the state list.
 */
using System.Collections;

public class BackStack
{
	ArrayList saveStateList;
	ArrayList menuNameList;
	
	public BackStack()
	{
		saveStateList = new ArrayList();
        menuNameList = new ArrayList();
	}
	
	public void add(string menuName, BackStackObject obj)
	{
        menuNameList.Add(menuName);
		// Stores a copy so that later edits to the caller's dictionary don't reach the stack; the
		// MenuIdentifier itself is shared.
		saveStateList.Add(new BackStackObject(obj));
	}
	
	public string getPreviousMenuName(){
        BackStackObject obj = new BackStackObject((BackStackObject)saveStateList[saveStateList.Count - 1]);
		return obj.MenuName;
	}
    
    public BackStackObject getLatestBSObject()
    {
        return new BackStackObject((BackStackObject)saveStateList[saveStateList.Count - 1]);
    }
	
	public BackStackObject pop()
	{
        // Both lists must shrink together. On an empty stack, RemoveAt(-1) throws
        // ArgumentOutOfRangeException.
        menuNameList.RemoveAt(menuNameList.Count - 1);
        BackStackObject obj = new BackStackObject((BackStackObject)saveStateList[saveStateList.Count - 1]);
        saveStateList.RemoveAt(saveStateList.Count - 1);
        return obj;
    }
	
	/// <summary>
	/// Returns a copy of the first entry and drops every entry above it, so only the first is
	/// left. Throws on an empty stack.
	/// </summary>
	public BackStackObject popAll()
	{
        if (menuNameList.Count > 1) {
            menuNameList.RemoveRange(1, menuNameList.Count - 1);
        }
        BackStackObject obj = new BackStackObject((BackStackObject)saveStateList[0]);
        if (saveStateList.Count > 1) {
            saveStateList.RemoveRange(1, saveStateList.Count - 1);
        }

        return obj;
	}
    
    public void clearAll()
    {
        menuNameList.Clear();
        saveStateList.Clear();
    }
	
	public int Count
	{
		get
		{
			return saveStateList.Count;
		}
	}
}
