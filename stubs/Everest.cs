// Stand-in for Everest, the mod loader: the module base types and its logger.
using System;
using System.Collections.Generic;

namespace Celeste.Mod;

public abstract class EverestModule
{
    // made by Everest from SettingsType, SessionType and SaveDataType
    public EverestModuleSettings _Settings;
    public EverestModuleSession _Session;
    public EverestModuleSaveData _SaveData;

    public virtual Type SettingsType => null;
    public virtual Type SessionType => null;
    public virtual Type SaveDataType => null;

    public abstract void Load();

    public abstract void Unload();
}

public class EverestModuleSettings
{
}

public class EverestModuleSession
{
}

public class EverestModuleSaveData
{
}

public enum LogLevel
{
    Verbose,
    Info
}

public static class Logger
{
    private static readonly Dictionary<string, LogLevel> levels = new();

    public static void SetLogLevel(string tag, LogLevel level) => levels[tag] = level;
}
