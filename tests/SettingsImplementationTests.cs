/*
 * xUnit tests for SettingsImplementation. Keys starting with rem are expected in a persist store,
 * keys starting with method at a registered getter and setter, and other keys are rejected. xUnit
 * builds a new instance for each test, yet rem values are expected to outlive instances, so each
 * test uses its own key names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixvera.Ctlrsvc.Dril;
using Xunit;

public class Item
{
    public string Key { get; set; }
    public string Value { get; set; }
}

public class Items : List<Item> { }

public class Keys : List<string> { }

public class SettingsImplementationTests
{
    readonly SettingsImplementation<Items, Item, Keys> mSettings = new SettingsImplementation<Items, Item, Keys>();

    static Items Pairs(params string[] keyValues)
    {
        var items = new Items();
        for (int i = 0; i < keyValues.Length; i += 2) items.Add(new Item { Key = keyValues[i], Value = keyValues[i + 1] });
        return items;
    }

    static string[] Flat(Items items)
    {
        // Flattening to key, value, key, value lets a whole result, order included, be compared as
        // one array.
        return items.SelectMany(item => new[] { item.Key, item.Value }).ToArray();
    }

    [Fact]
    public void RemKeysComeBackFromThePersistStore()
    {
        mSettings.SetSetting(Pairs("remTestA", "1", "remTestB", "2"));
        // A second instance reads what mSettings wrote, and results follow the requested key
        // order, B before A.
        var read = new SettingsImplementation<Items, Item, Keys>().GetSetting(new Keys { "remTestB", "remTestA" });
        Assert.Equal(new[] { "remTestB", "2", "remTestA", "1" }, Flat(read));
    }

    [Fact]
    public void MethodKeysGoToTheRegisteredGetterAndSetter()
    {
        var value = "old";
        mSettings.Add("methodTest", () => value, v => value = v);
        mSettings.SetSetting(Pairs("methodTest", "new"));
        Assert.Equal("new", value);
        // Changing the local after the set checks that the read calls the getter rather than
        // returning the last written value.
        value = "later";
        Assert.Equal(new[] { "methodTest", "later" }, Flat(mSettings.GetSetting(new Keys { "methodTest" })));
    }

    [Fact]
    public void SecretsAreKeptApartFromPlainSettings()
    {
        mSettings.SetSecretSetting(Pairs("remTestSecret", "s3"));
        Assert.Equal(new[] { "remTestSecret", "s3" }, Flat(mSettings.GetSecretSetting(new Keys { "remTestSecret" })));
        // The same key read as plain must fail, so the plain and secret stores don't share values.
        var e = Assert.Throws<Exception>(() => mSettings.GetSetting(new Keys { "remTestSecret" }));
        Assert.Equal("Key[remTestSecret] not found ", e.Message);
    }

    [Fact]
    public void BadKeysThrowWithTheMessageTheCodeGives()
    {
        // Keys without a rem or method prefix, and method keys never added, fail as unknown. Rem
        // keys fail at the store instead: missing on read, and null not written.
        Assert.Equal("Unknown setting: other", Assert.Throws<Exception>(() => mSettings.GetSetting(new Keys { "other" })).Message);
        Assert.Equal("Unknown setting: other", Assert.Throws<Exception>(() => mSettings.SetSetting(Pairs("other", "1"))).Message);
        Assert.Equal("Key[remTestNever] not found ", Assert.Throws<Exception>(() => mSettings.GetSetting(new Keys { "remTestNever" })).Message);
        Assert.Equal("Key[remTestNull] not written ", Assert.Throws<Exception>(() => mSettings.SetSetting(Pairs("remTestNull", null))).Message);
        Assert.Equal("Unknown setting: methodNever", Assert.Throws<Exception>(() => mSettings.GetSetting(new Keys { "methodNever" })).Message);
    }
}
