/*
 * Decides whether a string looks like an email address, using one pattern built once and shared by
 * every call.
 */
using System.Text.RegularExpressions;

public static class BZUtils
{
	private static readonly Regex emailRegex = new Regex(@"^[A-Za-z0-9._%+\-]+@[A-Za-z0-9\-]+(\.[A-Za-z0-9\-]+)*\.[A-Za-z]{2,}$");

	public static bool IsValidEmail(string email)
	{
		return !string.IsNullOrEmpty(email) && emailRegex.IsMatch(email);
	}
}
