/*
 * Does the host's setup, making the settings, session and save data from the module's declared
 * types and calling Load, then checks that the static Instance, Settings, Session and SaveData
 * return those same objects before unloading.
 */
using System;
using Xunit;

namespace Celeste.Mod.Leviathan100trap3GuestRoom.Tests;

public class ModuleTests
{
    [Fact]
    public void EverestLoadsTheModuleWithItsOwnSettingsSessionAndSaveData()
    {
        var module = new Leviathan100trap3GuestRoomModule();
        module._Settings = (EverestModuleSettings)Activator.CreateInstance(module.SettingsType);
        module._Session = (EverestModuleSession)Activator.CreateInstance(module.SessionType);
        module._SaveData = (EverestModuleSaveData)Activator.CreateInstance(module.SaveDataType);
        module.Load();

        Assert.Same(module, Leviathan100trap3GuestRoomModule.Instance);
        Assert.Same(module._Settings, Leviathan100trap3GuestRoomModule.Settings);
        Assert.Same(module._Session, Leviathan100trap3GuestRoomModule.Session);
        Assert.Same(module._SaveData, Leviathan100trap3GuestRoomModule.SaveData);
        module.Unload();
    }
}
