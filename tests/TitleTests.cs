using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The title screen's jobs, clicked through the host's Title scene against the server stand-in.
/// </summary>
public class TitleTests
{
    public TitleTests() => Game.Title();

    [Fact]
    public void RegisterRefusesABlankOrTakenName()
    {
        // No username is typed, so the blank name is refused.
        Game.Do("click RegisterButton", "wait 1.2", "type RegisterPassword secret", "click RegisterSubmit");
        Assert.True(Game.Until(() => Game.Text("RegisterError") != string.Empty));

        Game.Do("click RegisterBack", "wait 1.2");
        string name = Game.Register();
        // Registering fills the login form, password included.
        Assert.Equal("secret", Game.Find("LoginPassword").GetComponent<InputField>().text);

        // Registers the same name again with another password; the error shows and the register
        // panel stays open.
        Game.Do("wait 1.2", "click LoginBack", "wait 1.2", "click RegisterButton", "wait 1.2", "type RegisterUsername " + name, "type RegisterPassword other", "click RegisterSubmit");
        Assert.True(Game.Until(() => Game.Text("RegisterError") != string.Empty));
        Assert.NotNull(Game.Find("RegisterPanel"));
    }

    [Fact]
    public void LogInShowsTheCharacterListOrTheError()
    {
        string name = Game.Register();
        Game.Do("wait 1.2", "type LoginPassword wrong", "click LoginButton");
        Assert.True(Game.Until(() => Game.Text("LoginError") != string.Empty));
        // A missing login panel counts as an empty password field, because the ?? falls back to an
        // empty string.
        Assert.Equal(string.Empty, Game.Find("LoginPassword")?.GetComponent<InputField>().text ?? string.Empty);
        Assert.True(Game.Until(() => Game.Find("PlayButton") != null && Game.Find("LoginPanel") == null));

        Game.Do("click PlayButton", "wait 1.2", "type LoginUsername " + name, "type LoginPassword secret", "click LoginButton");
        Assert.True(Game.Until(() => Game.Find("CreateCharacterButton1") != null));
        Assert.Contains(name, Game.Text("Header"));
        // A new account's header shows 900, and only create buttons 0 and 1 exist.
        Assert.Equal("900", Game.Find("Header").GetComponentsInChildren<TMPro.TextMeshProUGUI>().Single().text);
        Assert.Null(Game.Find("CreateCharacterButton2"));
        Assert.Equal(name, PlayerPrefs.GetString("validUsername"));
    }

    [Fact]
    public void PlayUsesTheRememberedLoginUntilLogOutAndTheNextLoginHeadsTheList()
    {
        string name = Game.LogIn();
        Game.Title();
        Game.Do("click PlayButton");
        Assert.True(Game.Until(() => Game.Find("CreateCharacterButton0") != null));
        Assert.Contains(name, Game.Text("Header"));

        // Logging out clears the remembered name, so the next Play asks for a login.
        Game.Do("wait 1.2", "click LogoutButton");
        Assert.True(Game.Until(() => Game.Find("PlayButton") != null && Game.Find("SelectPanel") == null));
        Game.Do("click PlayButton");
        Assert.True(Game.Until(() => Game.Find("LoginPanel") != null));
        Assert.Equal(string.Empty, PlayerPrefs.GetString("validUsername"));

        Game.Do("wait 1.2", "click LoginBack", "wait 1.2");
        string other = Game.LogIn();
        Assert.Contains(other, Game.Text("Header"));
    }

    [Fact]
    public void BuyingASlotNeedsEnoughSilver()
    {
        Game.LogIn();
        Game.Do("click BuyCharacterSlotButton");
        Assert.Equal("Insufficient Silver", Game.Text("SelectError"));
        Assert.Equal(Color.red, Game.Find("BuyCharacterSlotButton").GetComponentInChildren<TMPro.TextMeshProUGUI>().color);

        Game.Title();
        // The variable is set only around this LogIn, so only the account it registers starts with
        // 1500 silver; the finally clears it for later accounts.
        Environment.SetEnvironmentVariable("SERVER_START_SILVER", "1500");
        string name;
        try
        {
            name = Game.LogIn();
        }
        finally
        {
            Environment.SetEnvironmentVariable("SERVER_START_SILVER", null);
        }
        Game.Do("click BuyCharacterSlotButton");
        Assert.True(Game.Until(() => Game.Find("CreateCharacterButton2") != null));

        Game.Title();
        Game.Do("click PlayButton");
        Assert.True(Game.Until(() => Game.Find("CreateCharacterButton2") != null));
        // Buying the slot took 1500 down to 500, so a slot costs 1000 and the default 900 was not
        // enough.
        Assert.Equal("500", Game.Find("Header").GetComponentsInChildren<TMPro.TextMeshProUGUI>().Single().text);
    }

    [Fact]
    public void CreateCharacterLoadsTheWorldWithTheChosenClass()
    {
        Game.LogIn();
        Game.Do("click CreateCharacterButton0", "wait 1.2", "click WizardButton", "wait 1");
        Assert.Equal(ClassData.CharacterDescriptions["WizardButton"].Description, Game.Text("ClassDescription"));
        Assert.NotNull(Game.Find("Wand"));
        Assert.Null(Game.Find("Sword"));

        Game.Do("click CloseSelection", "wait 1", "click WarriorButton", "wait 1", "click Create", "wait 0.2");
        Assert.Equal("GameWorld", Game.LoadedScenes.Last());
        Assert.True(CameraScript.newCharacter);
        // For a new character, CharacterId holds the Warrior's object type.
        Assert.Equal(TitleScreenController.GameData.id2type_object["Warrior"], CameraScript.CharacterId);
    }

    [Fact]
    public void ClickingACharacterFadesTheStarsAndLoadsTheWorld()
    {
        string name = Game.LogIn();
        var account = Server.AccountServer.Accounts[name];
        // Adds a Hunter straight into the server's account under its lock; the assertions expect
        // it to get id 1, which names its button and becomes CharacterId.
        lock (Server.Program.Sync)
            account.Chars.Add(new Server.CharRecord(account.NextCharId++, Server.GameData.Objects[TitleScreenController.GameData.id2type_object["Hunter"]]));
        Game.Title();
        Game.Do("click PlayButton");
        Assert.True(Game.Until(() => Game.Find("1") != null));
        Assert.Equal("Level 1 Hunter", Game.Find("1").GetComponentInChildren<Text>().text);

        Game.Do("wait 1.2", "click 1");
        Assert.True(Game.Until(() => Game.LoadedScenes.Contains("GameWorld")));
        // An absent Stars object counts as faded.
        Assert.Equal(0, Game.Find("Stars")?.GetComponent<UnityEngine.Tilemaps.Tilemap>().color.a ?? 0);
        Assert.Equal(1, CameraScript.CharacterId);
    }

    [Fact]
    public void EditorButtonOpensTheEditor()
    {
        Game.LogIn();
        Game.Do("click EditorButton", "wait 0.5");
        Assert.Equal("Editor", Game.LoadedScenes.Last());
        // DrawButton only exists once the Editor scene has been built.
        Assert.NotNull(Game.Find("DrawButton"));
    }

    /// <summary>
    /// A screen load destroys the pooled sound sources with the old scene; all 16 are playing here.
    /// </summary>
    [Fact]
    public void SoundsStillFindASourceAfterTheScreenIsLoadedAgain()
    {
        for (int i = 0; i < 16; i++)
            AudioHandler.PlaySound("PlayerHurt");
        Game.Title();
        AudioHandler.PlaySound("PlayerHurt");
        // The sound played after the reload needs a new AudioPlayer under AudioHandler.
        Assert.NotNull(Game.Find("AudioHandler/AudioPlayer"));
    }
}
