/*
 * Empty settings type for this module; exposes no options.
 */
namespace Celeste.Mod.Leviathan100trap3GuestRoom;

public class Leviathan100trap3GuestRoomModuleSettings : EverestModuleSettings
{
}
