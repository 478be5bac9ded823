using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The engine's state is static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Play
{
    /// A fresh scene with the example's firing range; returns its main camera, which carries the gun.
    public static GameObject Range()
    {
        Host.NewScene();
        return FiringRange.Build();
    }

    /// Runs the loop on the typed lines and returns what it printed.
    public static string Run(params string[] lines)
    {
        var output = new StringWriter();
        Host.Run(new StringReader(string.Join("\n", lines) + "\n"), output);
        return output.ToString();
    }

    public static int Count(string printed, string text) => Regex.Matches(printed, Regex.Escape(text)).Count;

    /// A private field, as the inspector shows it.
    public static T Get<T>(object target, string field) => (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
}
