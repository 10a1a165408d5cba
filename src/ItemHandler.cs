/*
 * Holds the UILabel references for one player's fields. Init wraps a Parse object in a
 * PlayerMasterParseClass and blanks every label.
 */
using UnityEngine;

using Parse;

public class ItemHandler : MonoBehaviour
{
	private PlayerMasterParseClass pmpc;

	public UILabel equipo;
	public UILabel id;
	public UILabel id_equipo;
	public UILabel nombre;
	public UILabel nickname;
	public UILabel fecha_nacimiento;
	public UILabel lugar_nacimiento;
	public UILabel altura;
	public UILabel peso;
	public UILabel dorsal;
	public UILabel id_posicion;
	public UILabel slug_posicion;

	private void Init(ParseObject parseObject)
	{
		pmpc = new PlayerMasterParseClass(parseObject);

		// All twelve labels are reset to empty text, so each one must be assigned in the
		// Inspector; the first unassigned label throws here.
		equipo.text = string.Empty;
		id.text = string.Empty;
		id_equipo.text = string.Empty;
		nombre.text = string.Empty;
		nickname.text = string.Empty;
		fecha_nacimiento.text = string.Empty;
		lugar_nacimiento.text = string.Empty;
		altura.text = string.Empty;
		peso.text = string.Empty;
		dorsal.text = string.Empty;
		id_posicion.text = string.Empty;
		slug_posicion.text = string.Empty;
	}
}
