// XML reading through Settings: the shipped file's items are attributes, the player's user_ file overrides them with
// child elements; Save writes back only what differs from the defaults.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class SettingsXmlTests
{
    [Fact]
    public void UserFileOverridesShippedValuesAndSaveKeepsOnlyChanges()
    {
        string root = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(root, "Cfg"));
        // The shipped file gives Lives the range 1 to 5 with a default of 3, and gives defaults
        // for the other three items.
        File.WriteAllText(Path.Combine(root, "Cfg/MySettings.xml"), "<settings>" +
            "<item id=\"Lives\" type=\"Int\" min=\"1\" max=\"5\" default=\"3\"/><item id=\"Music\" type=\"Bool\" default=\"true\"/>" +
            "<item id=\"Volume\" type=\"Float\" default=\"0.5\"/><item id=\"Name\" type=\"String\" default=\"hero\"/></settings>");
        // The user file sets Lives to 4 and Music to False; the entry for an undeclared id and the
        // entry without an id are expected to be skipped.
        File.WriteAllText(Path.Combine(root, "user_mysettings.xml"), "<settings>" +
            "<item><id>Lives</id><value>4</value></item><item><id>Unknown</id><value>9</value></item>" +
            "<item><value>1</value></item><item><id>Music</id><value>False</value></item></settings>");
        // Both resource lookup and the persistent data path point at the temp root, so the shipped
        // file and the user file are both read from it.
        Resources.RootPath = root;
        Application.SetPersistentDataPath(root);
        try
        {
            Settings settings = new Settings();
            settings.Load("Cfg/MySettings.xml");
            Assert.Equal(4, settings.GetInt("Lives").Value);
            Assert.False(settings.GetBool("Music").Value);
            // Volume and Name are absent from the user file, so they keep their shipped defaults.
            Assert.Equal(0.5f, settings.GetFloat("Volume").Value);
            Assert.Equal("hero", settings.GetString("Name").Value);
            Assert.Null(settings.Get("Unknown"));

            settings.GetInt("Lives").Value = 9;
            // 9 is above the max of 5 and is stored as 5.
            Assert.Equal(5, settings.GetInt("Lives").Value);
            settings.GetFloat("Volume").Value = 0.75f;
            settings.Save();
            // Name still equals its default, so Save leaves it out of the user file.
            Assert.DoesNotContain("Name", File.ReadAllText(Path.Combine(root, "user_mysettings.xml")));

            Settings reloaded = new Settings();
            reloaded.Load("Cfg/MySettings.xml");
            // A new Settings reads back the saved 5 and 0.75, and keeps Music False from the
            // earlier user file.
            Assert.Equal(5, reloaded.GetInt("Lives").Value);
            Assert.Equal(0.75f, reloaded.GetFloat("Volume").Value);
            Assert.False(reloaded.GetBool("Music").Value);
        }
        finally
        {
            // RootPath is put back to the build's Resources folder for the later tests in the
            // collection.
            Resources.RootPath = Path.Combine(AppContext.BaseDirectory, "Resources");
            Directory.Delete(root, true);
        }
    }
}
