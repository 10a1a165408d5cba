/*
 * Talks to a user-account web service by signed form posts. Each public method starts a coroutine
 * that builds the form, signs it, posts it to webServiceURL and passes the result to a delegate
 * from the caller. The signature is built the same way every time: the service ID and fields are
 * joined into a query-style string, privateKeyJaldaria is appended, and the SHA-256 hex of that
 * string is sent as the Key field. When a post finishes, a parser for that request reads the
 * leading integer code through GetAlleRoResponseCode and turns it into a bool, or passes it on as
 * an int. A transport error skips parsing and reports false or -1. Results always arrive on a
 * later frame, never during the public call.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Public methods return at once and hand back nothing; the delegate is the only channel for a
/// result. Calls may overlap because each runs in its own coroutine.
/// </summary>
public class AlleRoAPI : Singleton<AlleRoAPI>
{
	#region Attributes

	/// <summary>
	/// Every operation posts to this one address; the ID form field, not the URL, chooses the
	/// operation.
	/// </summary>
	private string webServiceURL = "https://services.example/api/service.php?";
    /// <summary>
    /// Shared by all requests. Each coroutine writes it and reads it back before its first yield,
    /// all in the same frame. Because of that, overlapping requests never pick up each other's key.
    /// </summary>
    private string serviceKey;
    /// <summary>
    /// Only appended to the string being hashed; it is never added to the form itself.
    /// </summary>
    private string privateKeyJaldaria = "YOUR_PRIVATE_KEY";

    // Delegate for the callback from other scripts with a bool parameter.
    public delegate void ExternalCustomDelegateBool (bool result);

    // Delegate for the callback from other scripts with a int parameter.
    public delegate void ExternalCustomDelegateInt (int result);

	#endregion

	#region Methods

	/// <summary>
	/// The protected constructor keeps other classes, apart from subclasses, from creating
	/// instances with new.
	/// </summary>
	protected AlleRoAPI() { }

    /// <summary>
    /// Checks a user in data base.
    /// </summary>
    /// <param name="externalDelegate">External delegate.</param>
    public void CheckDBVerifiedUser(ExternalCustomDelegateBool externalDelegate, string email) {

        // Start coroutine
        StartCoroutine(CheckDBVerifiedUserAPICall(email, externalDelegate));
    }
    
    // Enumerator to check if the personal data are verified 
    private IEnumerator CheckDBVerifiedUserAPICall(string email, ExternalCustomDelegateBool callback) {
        
        UnityEngine.Debug.Log("Executing CheckUserAPICall");

        // The ID value goes into both the signed string and the form. The two must match, or Key
        // will not describe what is sent.
        string serviceId = "11";

        string postData = "ID=" + serviceId;
        postData = postData + "&User=" + email;
        // The hash covers names, values and their order exactly. Any field added to or removed
        // from the form must be added to or removed from postData in the same way.
        serviceKey = GetSHA256Code(postData + privateKeyJaldaria);
        
        WWWForm form = new WWWForm();
        form.headers.Add("content-type", "multipart/form-data; boundary=ARCFormBoundarygrcysawxdjwcdi");
        form.AddField("ID", serviceId);
        form.AddField("User", email);
        form.AddField("Key", serviceKey);

		// Passing a WWWForm makes this a POST. Yielding the WWW object suspends the coroutine
		// until the request completes.
		WWW download = new WWW (webServiceURL, form);
        yield return download;
		// A null error means the transport succeeded, whatever the body says; deciding success
		// from the content is left to the parser.
		if(download.error == null) {
			
			// Parser
			CheckDBVerifiedUserParser(download.text, callback);
			
		} else {
            // On failure the callback gets false, the same value as a negative answer from the
            // server, so callers cannot tell the two apart.
            UnityEngine.Debug.Log("Error downloading: " + download.error);
            if(callback != null) {
                callback(false);
            }
        }
        
		// Waits one more frame before the coroutine ends; by this point the callback has already
		// run.
		yield return null;
    }
    
    // Parse the web service response
    private void CheckDBVerifiedUserParser(string response, ExternalCustomDelegateBool callback) {

        bool result;

        // If the first space-separated token of the body is not an integer, this throws. The
        // coroutine then stops and the callback never runs.
        int code = GetAlleRoResponseCode(response);

        // Only code 1 gives true. Code 0 and every other code give false.
        switch (code) {

            // Tiene los datos personales rellenos
            case 0:
                result = false;
            break;

            // No tiene los datos personales
            case 1:
                result = true;
            break;

            default:
                result = false;
            break;
        }

        // Checking if null throws weird exception
        if(callback != null) {
            // The callback runs synchronously inside the coroutine, on the frame the download
            // finishes.
            callback(result);
        }
    }
    
    /// <summary>
    /// Checks the user authentication.
    /// </summary>
    /// <param name="externalDelegate">External delegate.</param>
    public void CheckBRIBERIXVerifiedUser(ExternalCustomDelegateBool externalDelegate, string email, string password) {
        
        // Start coroutine
        StartCoroutine(CheckBRIBERIXVerifiedUserAPICall(email, password, externalDelegate));
    }
    
    // Enumerator to check if the user and password are a verified 
    //  BRIBERIX user
    private IEnumerator CheckBRIBERIXVerifiedUserAPICall(string email, string password, ExternalCustomDelegateBool callback) {
        
        UnityEngine.Debug.Log("Executing CheckBRIBERIXVerifiedUserAPICall");

        // Service "1" signs and sends the password exactly as passed in. The only hashing is the
        // SHA-256 in Key.
        string serviceId = "1";

        string postData = "ID=" + serviceId;
        postData = postData + "&User=" + email;
        postData = postData + "&Pass=" + password;
        serviceKey = GetSHA256Code(postData + privateKeyJaldaria);
        
        WWWForm form = new WWWForm();
        form.headers.Add("content-type", "multipart/form-data; boundary=ARCFormBoundarygrcysawxdjwcdi");
        form.AddField("ID", serviceId);
        form.AddField("User", email);
        form.AddField("Pass", password);
        form.AddField("Key", serviceKey);

		WWW download = new WWW (webServiceURL, form);
        yield return download;
		if(download.error == null) {
			
			// Parser
			CheckBRIBERIXVerifiedUserParser(download.text, callback);
			
		} else {
            UnityEngine.Debug.Log("Error downloading: " + download.error);
            if(callback != null) {
                callback(false);
            }
        }
        
		yield return null;
    }
    
    // Parse the web service response
    private void CheckBRIBERIXVerifiedUserParser(string response, ExternalCustomDelegateBool callback) {

        bool result;

        int code = GetAlleRoResponseCode(response);

        // Here success is code 18, not 1. Codes 0 and 1, and all others, give false.
        switch (code) {

            // Usuario/password incorrecto
            case 0:
                result = false;
            break;

            // Usuario verificado
            case 18:
                result = true;
            break;

            default:
                result = false;
            break;
        }

        // Checking if null throws weird exception
        if(callback != null) {
            callback(result);
        }
    }
    
    /// <summary>
    /// Gets the user data.
    /// </summary>
    /// <param name="externalDelegate">External delegate.</param>
    public void GetUserData(ExternalCustomDelegateBool externalDelegate, string email) {
        
        // Start coroutine
        StartCoroutine(GetUserDataAPICall(email, externalDelegate));
    }
    
    // Enumerator to request the user data
    private IEnumerator GetUserDataAPICall(string email, ExternalCustomDelegateBool callback) {
        
        UnityEngine.Debug.Log("Executing GetUserDataAPICall");

        // Service "12" sends only the user and the Key.
        string serviceId = "12";

        string postData = "ID=" + serviceId;
        postData = postData + "&User=" + email;
        serviceKey = GetSHA256Code(postData + privateKeyJaldaria);
        
        WWWForm form = new WWWForm();
        form.headers.Add("content-type", "multipart/form-data; boundary=ARCFormBoundarygrcysawxdjwcdi");
        form.AddField("ID", serviceId);
        form.AddField("User", email);
        form.AddField("Key", serviceKey);

		WWW download = new WWW (webServiceURL, form);
        yield return download;
		if(download.error == null) {
			
			// Parser
			GetUserDataParser(download.text, callback);
			
		} else {
            UnityEngine.Debug.Log("Error downloading: " + download.error);
            if(callback != null) {
                callback(false);
            }
        }
        
		yield return null;
    }
    
    // Parse the web service response
    private void GetUserDataParser(string response, ExternalCustomDelegateBool callback) {

        // Request is successful
        if(callback != null) {

            // The body is never read. Any download without a transport error reports true, and no
            // user data is passed back to the caller.
            callback(true);
        }
    }
    
    /// <summary>
    /// Changes the user password.
    /// </summary>
    /// <param name="externalDelegate">External delegate.</param>
    public void ChangeUserPassword(ExternalCustomDelegateBool externalDelegate, string email, string newPassword) {
        
        // Start coroutine
        StartCoroutine(ChangeUserPasswordAPICall(email, newPassword, externalDelegate));
    }
    
    // Enumerator to change the user password
    private IEnumerator ChangeUserPasswordAPICall(string email, string newPassword, ExternalCustomDelegateBool callback) {
        
        UnityEngine.Debug.Log("Executing ChangeUserPasswordAPICall");

        string serviceId = "2";

        string postData = "ID=" + serviceId;
        postData = postData + "&User=" + email;
        // The MD5 hex of the new password is signed here and computed again for the form field.
        // GetMD5Code gives the same output for the same input, so the two match and Key stays
        // valid.
        postData = postData + "&Pass=" + GetMD5Code(newPassword);
        serviceKey = GetSHA256Code(postData + privateKeyJaldaria);
        
        WWWForm form = new WWWForm();
        form.headers.Add("content-type", "multipart/form-data; boundary=ARCFormBoundarygrcysawxdjwcdi");
        form.AddField("ID", serviceId);
        form.AddField("User", email);

        // Codify pasword
        form.AddField("Pass", GetMD5Code(newPassword));
        form.AddField("Key", serviceKey);

		WWW download = new WWW (webServiceURL, form);
        yield return download;
		if(download.error == null) {
			
			// Parser
			ChangeUserPasswordParser(download.text, callback);
			
		} else {
            UnityEngine.Debug.Log("Error downloading: " + download.error);
            if(callback != null) {
                callback(false);
            }
        }
        
		yield return null;
    }
    
    // Parse the web service response
    private void ChangeUserPasswordParser(string response, ExternalCustomDelegateBool callback) {

        bool result;

        // As in CheckDBVerifiedUserParser, a body whose first token is not an integer throws
        // before the callback runs.
        int code = GetAlleRoResponseCode(response);

        // Only code 1 gives true; code 0 and everything else give false.
        switch (code) {

            // Usuario no encontrado
            case 0:
                result = false;
            break;

            // La contraseña se ha cambiado
            case 1:
                result = true;
            break;

            default:
                result = false;
            break;
        }

        // Checking if null throws weird exception
        if(callback != null) {
            callback(result);
        }
    }
    
    /// <summary>
    /// Registers a new user.
    /// </summary>
    /// <param name="externalDelegate">External delegate.</param>
    public void RegisterUser(ExternalCustomDelegateBool externalDelegate, bool aceptaCondiciones, string password, string email, bool envioComun, 
        bool envioComunTerceros) {
        
        // Start coroutine
        StartCoroutine(RegisterUserAPICall(aceptaCondiciones, password, email, 
            envioComun, envioComunTerceros, externalDelegate));
    }
    
    private IEnumerator RegisterUserAPICall(bool aceptaCondiciones, string password, string email, bool envioComun, 
        bool envioComunTerceros, ExternalCustomDelegateBool callback) {
        
        UnityEngine.Debug.Log("Executing RegisterUserAPICall");

        // Service "4" takes more fields than the other requests. origenPeticion and lang are fixed
        // here, not supplied by callers.
        string serviceId = "4";
        string origenPeticion = "LigaPuzzle";
        string lang = "en";

        // Flags go out as "1" or "0". For example, aceptaCondiciones true becomes "1" in both the
        // signed string and the form.
        string aceptaCondicionesStr = aceptaCondiciones ? "1" : "0";
        
        string envioComunStr = envioComun ? "1" : "0";

        string envioComunTercerosStr = envioComunTerceros ? "1" : "0";

        // The fields are joined in the same order as they are added to the form below. Keep the
        // two lists in step when editing either one.
        string postData = "ID=" + serviceId;
        postData = postData + "&Email=" + email;
        postData = postData + "&Password=" + password;
        postData = postData + "&AceptaCondicionesGenerales=" + aceptaCondicionesStr;
        postData = postData + "&EnvioComunicaciones=" + envioComunStr;
        postData = postData + "&EnvioComunicacionesTerceros=" + envioComunTercerosStr;
        postData = postData + "&lang=" + lang;
        postData = postData + "&OrigenPeticion=" + origenPeticion;
        serviceKey = GetSHA256Code(postData + privateKeyJaldaria);
        
        WWWForm form = new WWWForm();
        form.headers.Add("content-type", "multipart/form-data; boundary=ARCFormBoundarygrcysawxdjwcdi");
        form.AddField("ID", serviceId);
        form.AddField("Email", email);
        form.AddField("Password", password);
        form.AddField("AceptaCondicionesGenerales", aceptaCondicionesStr);
        form.AddField("EnvioComunicaciones", envioComunStr);
        form.AddField("EnvioComunicacionesTerceros", envioComunTercerosStr);
        form.AddField("lang", lang);
        form.AddField("OrigenPeticion", origenPeticion);
        form.AddField("Key", serviceKey);

		WWW download = new WWW (webServiceURL, form);
        yield return download;
		if(download.error == null) {
			
			// Parser
			RegisterUserParser(download.text, callback);
			
		} else {
            UnityEngine.Debug.Log("Error downloading: " + download.error);
            if(callback != null) {
                callback(false);
            }
        }
        
		yield return null;
    }
    
    // Parse the web service response
    private void RegisterUserParser(string response, ExternalCustomDelegateBool callback) {

        bool result;

        int code = GetAlleRoResponseCode(response);

        // Success here is code 0, the opposite of the password-change and verification parsers.
        // Any non-zero code gives false.
        switch (code) {

            // Registered user
            case 0:
                result = true;
            break;

            default:
                result = false;
            break;
        }

        // Checking if null throws weird exception
        if(callback != null) {
            callback(result);
        }
    }
    
    /// <summary>
    /// Remind user password by email
    /// </summary>
    /// <param name="externalDelegate">External delegate.</param>
    public void RemindUserPassword(ExternalCustomDelegateBool externalDelegate, string email) {
        
        // Start coroutine
        StartCoroutine(RemindUserPasswordAPICall(email, externalDelegate));
    }
    
    // Enumerator to send the password reminder email
    private IEnumerator RemindUserPasswordAPICall(string email, ExternalCustomDelegateBool callback) {
        
        UnityEngine.Debug.Log("Executing RemindUserPasswordAPICall");

        // Service "5" signs a single Email field. The field name is "Email", not "User" as in the
        // lookup requests.
        string serviceId = "5";

        string postData = "ID=" + serviceId;
        postData = postData + "&Email=" + email;
        serviceKey = GetSHA256Code(postData + privateKeyJaldaria);
        
        WWWForm form = new WWWForm();
        form.headers.Add("content-type", "multipart/form-data; boundary=ARCFormBoundarygrcysawxdjwcdi");
        form.AddField("ID", serviceId);
        form.AddField("Email", email);
        form.AddField("Key", serviceKey);

		WWW download = new WWW (webServiceURL, form);
        yield return download;
		if(download.error == null) {
			
			// Parser
			RemindUserPasswordParser(download.text, callback);
			
		} else {
            UnityEngine.Debug.Log("Error downloading: " + download.error);
            if(callback != null) {
                callback(false);
            }
        }
        
		yield return null;
    }
    
    // Parse the web service response
    private void RemindUserPasswordParser(string response, ExternalCustomDelegateBool callback) {

        bool result;

        // A body whose first token is not an integer throws before any callback.
        int code = GetAlleRoResponseCode(response);

        // Only code 0 gives true.
        switch (code) {

            // Email sent
            case 0:
                result = true;
            break;

            default:
                result = false;
            break;
        }

        // Checking if null throws weird exception
        if(callback != null) {
            callback(result);
        }
    }
    
    /// <summary>
    /// Resend activation email
    /// </summary>
    /// <param name="externalDelegate">External delegate.</param>
    public void ResendActivationEmail(ExternalCustomDelegateBool externalDelegate, string email) {
        
        // Start coroutine
        StartCoroutine(ResendActivationEmailAPICall(email, externalDelegate));
    }
    
    // Enumerator to resend the activation email
    private IEnumerator ResendActivationEmailAPICall(string email, ExternalCustomDelegateBool callback) {
        
        UnityEngine.Debug.Log("Executing ResendActivationEmailAPICall");

        // Service "6" has the same shape as the reminder request; only the ID differs.
        string serviceId = "6";

        string postData = "ID=" + serviceId;
        postData = postData + "&Email=" + email;
        serviceKey = GetSHA256Code(postData + privateKeyJaldaria);
        
        WWWForm form = new WWWForm();
        form.headers.Add("content-type", "multipart/form-data; boundary=ARCFormBoundarygrcysawxdjwcdi");
        form.AddField("ID", serviceId);
        form.AddField("Email", email);
        form.AddField("Key", serviceKey);

		WWW download = new WWW (webServiceURL, form);
        yield return download;
		if(download.error == null) {
			
			// Parser
			ResendActivationEmailParser(download.text, callback);
			
		} else {
            UnityEngine.Debug.Log("Error downloading: " + download.error);
            if(callback != null) {
                callback(false);
            }
        }
        
		yield return null;
    }
    
    // Parse the web service response
    private void ResendActivationEmailParser(string response, ExternalCustomDelegateBool callback) {

        bool result;

        int code = GetAlleRoResponseCode(response);

        // Only code 0 gives true; all other codes give false.
        switch (code) {

            // Email sent
            case 0:
                result = true;
            break;

            default:
                result = false;
            break;
        }

        // Checking if null throws weird exception
        if(callback != null) {
            callback(result);
        }
    }

    /// <summary>
    /// Register if fb user is not in database
    /// </summary>
    /// <param name="externalDelegate">External delegate.</param>
    public void FacebookLogin(ExternalCustomDelegateInt externalDelegate, string fb_id, string fb_link, string fb_username, 
        string fb_locale, string email, bool envioComun, bool envioComunTerceros, bool aceptaCondiciones) {
        
        // Start coroutine
        StartCoroutine(FacebookLoginAPICall(fb_id, fb_link, fb_username, fb_locale, email, envioComun,
            envioComunTerceros, aceptaCondiciones, externalDelegate));
    }
    
    private IEnumerator FacebookLoginAPICall(string fb_id, string fb_link, string fb_username, string fb_locale, 
        string email, bool envioComun, bool envioComunTerceros, bool aceptaCondiciones, ExternalCustomDelegateInt callback) {
        
        UnityEngine.Debug.Log("AlleRoAPI: Executing FacebookLoginAPICall");

        // Service "9" reports through an int delegate, so callers get the server's code and not a
        // bool.
        string serviceId = "9";
        string origenPeticion = "LigaPuzzle";
        string lang = "en";

        string aceptaCondicionesStr = aceptaCondiciones ? "1" : "0";
        
        string envioComunStr = envioComun ? "1" : "0";

        string envioComunTercerosStr = envioComunTerceros ? "1" : "0";

        // The fields here and in the form are listed in the same order, with Key last. The whole
        // string is hashed, so reordering either list changes what Key covers.
        string postData = "ID=" + serviceId;
        postData = postData + "&AceptaCondicionesGenerales=" + aceptaCondicionesStr;
        postData = postData + "&IDFacebook=" + fb_id;
        postData = postData + "&fb_link=" + fb_link;
        postData = postData + "&fb_username=" + fb_username;
        postData = postData + "&fb_locale=";
        postData = postData + "&Email=" + email;
        postData = postData + "&EnvioComunicaciones=" + envioComunStr;
        postData = postData + "&EnvioComunicacionesTerceros=" + envioComunTercerosStr;
        postData = postData + "&OrigenPeticion=" + origenPeticion;
        postData = postData + "&lang=" + lang;
        serviceKey = GetSHA256Code(postData + privateKeyJaldaria);

        UnityEngine.Debug.Log("Postdata: " + postData);
        UnityEngine.Debug.Log("ServiceKey: " + serviceKey);
        
        WWWForm form = new WWWForm();
        form.headers.Add("content-type", "multipart/form-data; boundary=ARCFormBoundarygrcysawxdjwcdi");
        form.AddField("ID", serviceId);
        form.AddField("AceptaCondicionesGenerales", aceptaCondicionesStr);
        form.AddField("IDFacebook", fb_id);
        form.AddField("fb_link", fb_link);
        form.AddField("fb_username", fb_username);
        form.AddField("fb_locale", string.Empty);
        form.AddField("Email", email);
        form.AddField("EnvioComunicaciones", envioComunStr);
        form.AddField("EnvioComunicacionesTerceros", envioComunTercerosStr);
        form.AddField("OrigenPeticion", origenPeticion);
        form.AddField("lang", lang);
        form.AddField("Key", serviceKey);

		// Same post-and-wait pattern as the other requests. The failure branch below reports -1
		// instead of false.
		WWW download = new WWW (webServiceURL, form);
        yield return download;
		if(download.error == null) {
			
			// Parser
			FacebookLoginParser(download.text, callback);
			
		} else {
            UnityEngine.Debug.Log("Error downloading: " + download.error);
            if(callback != null) {
                // -1 marks a transport failure. Server codes come from the response body
                // unchanged.
                callback(-1);
            }
        }
        
		yield return null;
    }
    
    // Parse the web service response
    private void FacebookLoginParser(string response, ExternalCustomDelegateInt callback) {

        // The code is not mapped to anything. Callers must interpret the raw value themselves.
        int code = GetAlleRoResponseCode(response);

        // Checking if null throws weird exception
        if(callback != null) {
            // Runs on the frame the download completes. A body that cannot be parsed throws before
            // this line.
            callback(code);
        }
    }

	/// <summary>
	/// Returns SHA256 code for a given string
	/// </summary>
	/// <returns>The SHA256 code.</returns>
	/// <param name="strToEncrypt">String to encrypt.</param>
	public static string GetSHA256Code(string strToEncrypt ) {
	    
        // Used to sign every request. Hashing the same input always gives the same key.
        System.Security.Cryptography.SHA256Managed crypt = new System.Security.Cryptography.SHA256Managed();
        string hash = String.Empty;
        // The input is hashed as UTF-8 bytes, so non-ASCII characters in emails or passwords
        // change the key according to their UTF-8 encoding. The byte count passed covers the whole
        // encoded array.
        byte[] crypto = crypt.ComputeHash(System.Text.Encoding.UTF8.GetBytes(strToEncrypt), 0, System.Text.Encoding.UTF8.GetByteCount(strToEncrypt));
        foreach (byte bit in crypto)
        {
            // The "x2" format always writes two lowercase hex digits, for example byte 15 becomes
            // "0f". The 32-byte digest therefore always gives a 64-character string.
            hash += bit.ToString("x2");
        }
        
        return hash;
    }
    
    /// <summary>
    /// Removes wrong accents.
    /// </summary>
    /// <returns>The name with the accents fixed.</returns>
    /// <param name="name">Name.</param>
    public static string RemoveWrongAccents(string name) {

        // Replacements are ordinal and case-sensitive and run in this order. Only the exact
        // lowercase spellings listed are converted; anything else is left as it is. A null name
        // throws.
        name = name.Replace ("&aacute;", "á");
        name = name.Replace ("&eacute;", "é");
        name = name.Replace ("&iacute;", "í");
        name = name.Replace ("&oacute;", "ó");
        name = name.Replace ("&uacute;", "ú");
        name = name.Replace ("u00e1", "á");
        name = name.Replace ("u00e9", "é");
        name = name.Replace ("u00ed", "í");
        name = name.Replace ("u00f3", "ó");
        name = name.Replace ("u00fa", "ú");
        
        // The same replacement for the uppercase vowels, matched by their exact lowercase hex
        // spelling.
        name = name.Replace ("u00c1", "Á");
        name = name.Replace ("u00c9", "É");
        name = name.Replace ("u00cd", "Í");
        name = name.Replace ("u00d3", "Ó");
        name = name.Replace ("u00da", "Ú");

        // Converts the tilde n in both cases. It is the last replacement before the result is
        // returned.
        name = name.Replace ("u00f1", "ñ");
        name = name.Replace ("u00d1", "Ñ");

        return name;
    }
	
	/// <summary>
	/// Returns MD5 code for a given string
	/// </summary>
	/// <returns>The MD5 code.</returns>
	/// <param name="strToEncrypt">String to encrypt.</param>
	public static string GetMD5Code(string strToEncrypt) {
	    
	    // The input is encoded as UTF-8, the same as in GetSHA256Code.
	    System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
	    byte[] bytes = ue.GetBytes(strToEncrypt);
	    
	    // encrypt bytes
	    System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
	    byte[] hashBytes = md5.ComputeHash(bytes);

	    // Convert the encrypted bytes back to a string (base 16)
	    string md5Password = string.Empty;
	    for (int i = 0; i < hashBytes.Length; i++)
	    {
	        // Convert.ToString with base 16 writes lowercase without leading zeros, so PadLeft
	        // restores them: byte 10 gives "a", which becomes "0a". The 16 digest bytes therefore
	        // give 32 characters.
	        md5Password += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
	    }

	    // The joined string is already 32 characters long here, so this padding leaves it
	    // unchanged.
	    return md5Password.PadLeft(32, '0');
	}

    /// <summary>
    /// Every parser relies on this. The response must begin with an integer code, optionally
    /// followed by a space and more text.
    /// </summary>
    public int GetAlleRoResponseCode(string response) {

        // For the body "18 ok", the split gives ["18", "ok"]. An empty body gives [""].
        string[] entries = response.Split(' ');

        UnityEngine.Debug.Log("Response: " + response);
        UnityEngine.Debug.Log("Response Code: " + entries[0]);

        // Int32.Parse accepts a leading sign, so "-3" gives -3. An empty first token or a
        // non-numeric one throws FormatException, and the exception leaves the calling parser.
        return System.Int32.Parse(entries[0]);
    }

	#endregion
}
