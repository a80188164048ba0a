/// <summary>
/// The plane's gun.
/// </summary>
public class Weapon_Manager_Gun : Weapon_Manager {
}
