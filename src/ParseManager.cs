using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Parse;
using Facebook;

/// <summary>
/// Gateway to the Parse backend: sign-up and log-in, queries and cloud calls. Every answer reaches
/// its callback on a later frame, from a coroutine that polls the task.
/// </summary>
public class ParseManager : MonoBehaviour
{
	public static ParseManager instance;

	public ParseUser parseUser;

	public delegate void ExternalCustomDelegateBool(bool result);

	void Awake()
	{
		if(instance != null)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
	}

	#region Sign up / Log in

	public void ParseSignUp(string username, string password, ExternalCustomDelegateBool callback)
	{
		ParseSignUp(username, password, null, callback);
	}

	public void ParseSignUp(string username, string password, string email, ExternalCustomDelegateBool callback)
	{
		ParseUser user = new ParseUser();
		user.Username = username;
		user.Password = password;
		if(email != null)
		{
			user.Email = email;
		}
		StartCoroutine(_UserTask("SignUp", user.SignUpAsync(), callback));
	}

	public void ParseLogin(string username, string password, ExternalCustomDelegateBool callback)
	{
		StartCoroutine(_UserTask("LogIn", ParseUser.LogInAsync(username, password), callback));
	}

	public void ParseLoginWithSession(string sessionToken, ExternalCustomDelegateBool callback)
	{
		StartCoroutine(_UserTask("Become", ParseUser.BecomeAsync(sessionToken), callback));
	}

	public void ParseLoginWithFacebook(ExternalCustomDelegateBool callback)
	{
		StartCoroutine(_UserTask("FacebookLogIn", ParseFacebookUtils.LogInAsync(FB.UserId, FB.AccessToken, FB.AccessTokenExpiresAt), callback));
	}

	/// <summary>
	/// Copies the Facebook id, e-mail and location the FacebookManager holds onto the user and saves it.
	/// </summary>
	public void UpdateParseUserDataWithFacebookLocalInformation()
	{
		parseUser["facebookID"] = FacebookManager.instance.id;
		if(!string.IsNullOrEmpty(FacebookManager.instance.email))
		{
			parseUser["email"] = FacebookManager.instance.email;
		}
		if(!string.IsNullOrEmpty(FacebookManager.instance.location))
		{
			parseUser["location"] = FacebookManager.instance.location;
		}
		parseUser.SaveAsync();
	}

	IEnumerator _UserTask(string name, Task t, ExternalCustomDelegateBool callback)
	{
		while(!t.IsCompleted)
		{
			yield return null;
		}

		bool logged = !t.IsFaulted && !t.IsCanceled;
		if(logged)
		{
			parseUser = ParseUser.CurrentUser;
		}
		else
		{
			Debug.Log("ParseManager - " + name + " failed: " + ErrorOf(t));
		}

		if(callback != null)
		{
			callback(logged);
		}
	}

	#endregion

	#region Queries

	public ParseQuery<ParseObject> GetQueryForClass(string className)
	{
		return ParseObject.GetQuery(className);
	}

	public void GetParseClass(string className, Action<IEnumerable<ParseObject>> callback)
	{
		DoFindQuery(GetQueryForClass(className).Limit(1000), callback);
	}

	/// <summary>
	/// The callback gets the rows, or null when the query failed.
	/// </summary>
	public void DoFindQuery(ParseQuery<ParseObject> query, Action<IEnumerable<ParseObject>> callback, bool showError = false)
	{
		StartCoroutine(_DoFindQuery(query, callback, showError));
	}

	/// <summary>
	/// As DoFindQuery with at most one row: the callback's enumerator gives null when there is none.
	/// </summary>
	public void DoFirstQuery(ParseQuery<ParseObject> query, Action<IEnumerable<ParseObject>> callback, bool showError = false)
	{
		StartCoroutine(_DoFindQuery(query.Limit(1), rows => callback(rows == null ? null : rows.DefaultIfEmpty()), showError));
	}

	IEnumerator _DoFindQuery(ParseQuery<ParseObject> query, Action<IEnumerable<ParseObject>> callback, bool showError)
	{
		Task<IEnumerable<ParseObject>> t = query.FindAsync();
		while(!t.IsCompleted)
		{
			yield return null;
		}

		List<ParseObject> results = null;
		if(t.IsFaulted || t.IsCanceled)
		{
			Report("Query", t, showError);
		}
		else
		{
			results = new List<ParseObject>(t.Result);
		}

		if(callback != null)
		{
			callback(results);
		}
	}

	/// <summary>
	/// Fills the caller's list in place; a failed query leaves it as it was. Yields only null, so it
	/// can also be stepped by hand with MoveNext.
	/// </summary>
	public IEnumerator DoFindQueryCoroutine(ParseQuery<ParseObject> query, List<ParseObject> results, bool showError = false)
	{
		return _DoFindQuery(query, rows => { if(rows != null) results.AddRange(rows); }, showError);
	}

	#endregion

	#region Cloud functions

	/// <summary>
	/// Runs a cloud function; a faulted call is tried again up to retries times. showError logs a
	/// failure as an error.
	/// </summary>
	public void CallTask(string function, Dictionary<string, object> parameters, Action<Dictionary<string, object>> callback, bool showError = false, int retries = 0)
	{
		StartCoroutine(_CallTask(function, parameters, callback, showError, retries, TaskResultErrorBehaviour.DisplayMessageAndCallbackWithError));
	}

	public void CallTask(string function, Dictionary<string, object> parameters, Action<Dictionary<string, object>> callback, bool showError, TaskResultErrorBehaviour onError)
	{
		StartCoroutine(_CallTask(function, parameters, callback, showError, 0, onError));
	}

	IEnumerator _CallTask(string function, Dictionary<string, object> parameters, Action<Dictionary<string, object>> callback, bool showError, int retries, TaskResultErrorBehaviour onError)
	{
		Dictionary<string, object> results = new Dictionary<string, object>();
		IEnumerator call = _Call(function, parameters, results, showError, retries, onError);
		while(call.MoveNext())
		{
			yield return call.Current;
		}

		if(callback != null)
		{
			callback(results);
		}
	}

	/// <summary>
	/// Fills the caller's results: "faulted" always; on success "completed" (true unless the function
	/// answers its own), "data" (the function's answer) and, when that is a dictionary, its entries.
	/// </summary>
	public IEnumerator CallTaskCoroutine(string function, Dictionary<string, object> parameters, Dictionary<string, object> results, bool showError = false, int retries = 0)
	{
		return _Call(function, parameters, results, showError, retries, TaskResultErrorBehaviour.DisplayMessageAndCallbackWithError);
	}

	IEnumerator _Call(string function, Dictionary<string, object> parameters, Dictionary<string, object> results, bool showError, int retries, TaskResultErrorBehaviour onError)
	{
		Task<object> t;
		do
		{
			t = ParseCloud.CallFunctionAsync<object>(function, parameters ?? new Dictionary<string, object>());
			while(!t.IsCompleted)
			{
				yield return null;
			}
		}
		while((t.IsFaulted || t.IsCanceled) && retries-- > 0);

		if(t.IsFaulted || t.IsCanceled)
		{
			results["faulted"] = true;
			if(onError == TaskResultErrorBehaviour.DisplayMessageAndCallbackWithError)
			{
				results["completed"] = false;
				results["success"] = false;
				results["message"] = ErrorOf(t);
			}
			Report(function, t, showError);
			yield break;
		}

		results["faulted"] = false;
		results["completed"] = true;
		if(t.Result != null)
		{
			results["data"] = t.Result;
			Dictionary<string, object> d = t.Result as Dictionary<string, object>;
			if(d != null)
			{
				foreach(KeyValuePair<string, object> pair in d)
				{
					if(pair.Value != null)
					{
						results[pair.Key] = pair.Value;
					}
				}
			}
		}
	}

	#endregion

	static string ErrorOf(Task t)
	{
		if(t.Exception == null)
		{
			return "canceled";
		}
		return t.Exception.InnerException != null ? t.Exception.InnerException.Message : t.Exception.Message;
	}

	void Report(string what, Task t, bool showError)
	{
		if(showError)
		{
			Debug.LogError("ParseManager - " + what + " failed: " + ErrorOf(t));
		}
		else
		{
			Debug.Log("ParseManager - " + what + " failed: " + ErrorOf(t));
		}
	}
}
