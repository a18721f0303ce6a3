/*
 * Shows the generic settings object working on list-based Items, Item and Keys types. It binds one
 * key to a local variable, writes plain and secret values, and prints them back. It then prints
 * the error message for a key that was never written.
 */
using System;
using System.Collections.Generic;
using Ixvera.Ctlrsvc.Dril;

class Item
{
    public string Key { get; set; }
    public string Value { get; set; }
}

class Items : List<Item> { }

class Keys : List<string> { }

static class Program
{
    static void Print(Items items)
    {
        items.ForEach(item => Console.WriteLine($"{item.Key} = {item.Value}"));
    }

    static void Main()
    {
        var settings = new SettingsImplementation<Items, Item, Keys>();
        var level = "3";
        // The lambdas capture the local level, so anything the settings object does through them
        // reads or assigns that same variable.
        settings.Add("methodLevel", () => level, value => level = value);

        settings.SetSetting(new Items { new Item { Key = "remHost", Value = "controller-1" }, new Item { Key = "remPort", Value = "4840" }, new Item { Key = "methodLevel", Value = "5" } });
        settings.SetSecretSetting(new Items { new Item { Key = "remPassword", Value = "s3cret" } });

        Print(settings.GetSetting(new Keys { "remHost", "remPort", "methodLevel" }));
        Print(settings.GetSecretSetting(new Keys { "remPassword" }));

        // No value was ever written for remMissing, so the read is expected to throw. The catch
        // prints only the message and lets Main finish.
        try
        {
            settings.GetSetting(new Keys { "remMissing" });
        }
        catch (Exception e)
        {
            Console.WriteLine(e.Message);
        }
    }
}
