/*
 * Checks translation through GM.L, and the language fallback in a LanguageManager built through
 * its non-public constructor, which reads the saved Language pref.
 */
using System;
using UnityEngine;
using Xunit;

public class LanguageTests : IClassFixture<TestHost>
{
    [Fact]
    public void KeysAreTranslatedAndMissingKeysShowThemselves()
    {
        Assert.Equal("DEFEND", GM.L._("MapCard.DefendU"));
        Assert.Equal("No.Such.Key", GM.L._("No.Such.Key"));
    }

    [Fact]
    public void AnUnknownSavedLanguageFallsBackToTheSecondColumn()
    {
        PlayerPrefs.SetString("Language", "XX");

        LanguageManager lm = (LanguageManager)Activator.CreateInstance(typeof(LanguageManager), nonPublic: true);

        Assert.Equal("EN", lm.Language);
        // The unknown code is replaced in PlayerPrefs too, not only in the instance.
        Assert.Equal("EN", PlayerPrefs.GetString("Language"));
        Assert.Equal("STUNNED", lm._("Battle.Status.StunU"));
    }
}
