/*
 * Holds a caller and message name; on OnComplete it sends this object to that method, or destroys
 * itself when either is unset.
 */
using UnityEngine;

public class DestroyObjectClass : MonoBehaviour {
	
	GameObject caller;
	string method_name = "";
	
	void Destroy()
	{
		Destroy(gameObject);
	}
	
	public void SetCallerAndMessageName(GameObject caller, string method_name)
	{
		this.caller = caller;
		this.method_name = method_name;
	}
	
	void OnComplete()
	{
		if(caller != null && method_name != "")
			caller.SendMessage(method_name, gameObject);
		else
			Destroy(gameObject);
	}
}
