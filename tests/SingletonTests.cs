/*
 * Calls Scenes.Singleton three times to check that Manager creates its instance when none exists
 * and adopts an existing one without error. When a second Manager appears, it logs an error and
 * keeps only the newly returned one.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SingletonTests
{
    static string[] Objects() => Host.All<GameObject>().Select(g => g.name).ToArray();

    [Fact]
    public void The_singleton_makes_adopts_or_replaces_its_instance()
    {
        Manager made = Scenes.Singleton(0);
        Assert.Equal(new[] { "Manager" }, Objects());
        Assert.Same(made, Manager.Instance);

        Scenes.Singleton(1);
        Assert.Equal(new[] { "Manager" }, Objects());
        Assert.DoesNotContain(Engine.Log, line => line.StartsWith("[error]"));

        Manager fresh = Scenes.Singleton(2);
        Assert.Contains("[error] You have more than one Manager in the scene. You only need 1, it's a singleton!", Engine.Log);
        Assert.Equal(new[] { "Manager" }, Objects());
        Assert.Same(fresh, Host.All<Manager>().Single());
    }
}
