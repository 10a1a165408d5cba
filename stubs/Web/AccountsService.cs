// Stand-in for the accounts web service behind AlleRoAPI (service.php): users kept in web_accounts.json in the data folder, answers "<code> <text>".
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using UnityEngine;

static class AccountsService
{
	// The shared secret AlleRoAPI signs each request with.
	const string PrivateKey = "YOUR_PRIVATE_KEY";
	static readonly object gate = new object();

	class Account
	{
		public string Email { get; set; }
		public string FacebookId { get; set; }
		public string Salt { get; set; }
		public string Hash { get; set; }
	}

	public static string Answer(List<KeyValuePair<string, string>> f)
	{
		string Get(string k) => f.FirstOrDefault(p => p.Key == k).Value ?? "";
		string signed = string.Join("&", f.Where(p => p.Key != "Key").Select(p => p.Key + "=" + p.Value));
		if (Hex(SHA256.HashData(Encoding.UTF8.GetBytes(signed + PrivateKey))) != Get("Key")) return "-1 Clave no valida";
		lock (gate)
		{
			string file = Path.Combine(Engine.DataPath, "web_accounts.json");
			var all = File.Exists(file) ? JsonSerializer.Deserialize<List<Account>>(File.ReadAllText(file)) : new List<Account>();
			Account Find(string email) => email == "" ? null : all.FirstOrDefault(a => string.Equals(a.Email, email, System.StringComparison.OrdinalIgnoreCase));
			void Save() => File.WriteAllText(file, JsonSerializer.Serialize(all));
			Account user = Find(Get("User")), byEmail = Find(Get("Email"));
			switch (Get("ID"))
			{
			case "4":
				if (Get("AceptaCondicionesGenerales") != "1") return "2 Debe aceptar las condiciones";
				if (!Get("Email").Contains('@') || Get("Password") == "") return "3 Datos no validos";
				if (byEmail != null) return "1 El usuario ya existe";
				var n = new Account { Email = Get("Email") };
				SetPass(n, Md5(Get("Password")));
				all.Add(n);
				Save();
				return "0 Usuario registrado";
			case "9":
				string fb = Get("IDFacebook");
				if (fb == "") return "3 Datos no validos";
				if (all.Any(a => a.FacebookId == fb)) return "1 Usuario existente";
				if (Get("AceptaCondicionesGenerales") != "1") return "2 Debe aceptar las condiciones";
				if (byEmail != null && byEmail.FacebookId != null) return "4 Email en uso";
				if (byEmail != null) byEmail.FacebookId = fb;
				else all.Add(new Account { Email = Get("Email"), FacebookId = fb });
				Save();
				return byEmail != null ? "1 Usuario existente" : "0 Usuario registrado";
			case "1":
				return user?.Hash != null && PassHash(Md5(Get("Pass")), user.Salt) == user.Hash ? "18 Usuario verificado" : "0 Usuario o password incorrecto";
			case "2":
				if (user == null) return "0 Usuario no encontrado";
				SetPass(user, Get("Pass"));
				Save();
				return "1 Password cambiado";
			case "5":
			case "6":
				return byEmail != null ? "0 Email enviado" : "2 Usuario no encontrado";
			case "11":
				return user?.Hash != null ? "1 Usuario sin datos personales" : "2 Usuario no encontrado";
			case "12":
				return user != null ? "0 " + user.Email : "2 Usuario no encontrado";
			}
			return "-2 Servicio desconocido";
		}
	}

	static string Hex(byte[] b) => System.Convert.ToHexStringLower(b);
	static string Md5(string s) => Hex(MD5.HashData(Encoding.UTF8.GetBytes(s)));
	static string PassHash(string md5, string salt) => Hex(Rfc2898DeriveBytes.Pbkdf2(md5, System.Convert.FromBase64String(salt), 10000, HashAlgorithmName.SHA256, 32));

	// The password's MD5 is stored salted and stretched.
	static void SetPass(Account a, string md5)
	{
		a.Salt = System.Convert.ToBase64String(RandomNumberGenerator.GetBytes(16));
		a.Hash = PassHash(md5, a.Salt);
	}
}
