using Panel;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test: the example's scene, a fresh data folder, and the panel replacement on a free port.
/// </summary>
public abstract class SceneTest : IDisposable
{
    protected readonly PanelServer panel = PanelServer.Start();
    protected readonly string data = Path.Combine(Path.GetTempPath(), "iptv-test-" + Guid.NewGuid().ToString("N"));

    protected SceneTest()
    {
        Restart(false);
    }

    /// <summary>
    /// A new start of the program; keepData keeps the data folder as the user left it.
    /// </summary>
    protected void Restart(bool keepData)
    {
        Host.Reset(data, keepData);
        Scene.Load();
        Host.Run(0.1f);
    }

    public void Dispose()
    {
        panel.Dispose();
        Directory.Delete(data, true);
    }

    protected static void Do(params string[] commands)
    {
        foreach (string command in commands)
            Host.Execute(command);
    }

    protected void Login(string user = "alice", string password = "alice123", string link = null)
    {
        Do("type UserName_InputField " + user, "type Password_InputField " + password,
            "type Link_InputField " + (link ?? panel.Url), "type NickName_InputField Home", "click LOGIN", "wait 10");
    }

    protected static GameController Game => GameController.Instance;

    protected static string Text(string name) => GameObject.Find(name).GetComponent<Text>().text;

    /// <summary>
    /// The texts shown in a list, in order.
    /// </summary>
    protected static List<string> Texts(string list) =>
        GameObject.Find(list).GetComponentsInChildren<Text>().Where(t => t.gameObject.activeInHierarchy).Select(t => t.text).ToList();

    protected static bool Shown(string nameOrText) => Host.Find(nameOrText) != null;

    protected static bool Printed(string text) => Host.Output.Any(line => line.Contains(text));

    protected static List<string> Toasts() => Host.Output.Where(line => line.StartsWith("toast: ")).Select(line => line.Substring(7)).ToList();

    protected static string Key => Game.CurrentUserData.user_info.username + Game.CurrentUserData.server_info.url;
}
