using System;

namespace Celeste.Mod.Leviathan100trap3GuestRoom;

public class Leviathan100trap3GuestRoomModule : EverestModule
{
    public static Leviathan100trap3GuestRoomModule Instance { get; private set; }

    public override Type SettingsType => typeof(Leviathan100trap3GuestRoomModuleSettings);
    public static Leviathan100trap3GuestRoomModuleSettings Settings => (Leviathan100trap3GuestRoomModuleSettings)Instance._Settings;

    public override Type SessionType => typeof(Leviathan100trap3GuestRoomModuleSession);
    public static Leviathan100trap3GuestRoomModuleSession Session => (Leviathan100trap3GuestRoomModuleSession)Instance._Session;

    public override Type SaveDataType => typeof(Leviathan100trap3GuestRoomModuleSaveData);
    public static Leviathan100trap3GuestRoomModuleSaveData SaveData => (Leviathan100trap3GuestRoomModuleSaveData)Instance._SaveData;

    public Leviathan100trap3GuestRoomModule()
    {
        Instance = this;
#if DEBUG
        // debug builds use verbose logging
        Logger.SetLogLevel(nameof(Leviathan100trap3GuestRoomModule), LogLevel.Verbose);
#else
        // release builds use info logging to reduce spam in log files
        Logger.SetLogLevel(nameof(Leviathan100trap3GuestRoomModule), LogLevel.Info);
#endif
    }

    public override void Load()
    {
    }

    public override void Unload()
    {
    }
}
