// The start: does the Unity host's part for the demo MonoBehaviour Main. It builds the scene
// (Canvas; Main with its LoginBtn, inactive, whose onClick calls Main.Login), prints every result
// event of FenreNixT and FenreNixTLogin, and runs the stand-in player as a console on standard input.
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using CalvoRix;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ZenFulcrum.EmbeddedBrowser;

// SetParent with worldPositionStays false keeps each child's local transform values, so Main sits
// under Canvas and LoginBtn sits under Main, which gives the paths Canvas/Main and
// Canvas/Main/LoginBtn.
GameObject canvas = new GameObject("Canvas");
canvas.AddComponent<Canvas>();
GameObject mainObject = new GameObject("Main");
mainObject.transform.SetParent(canvas.transform, false);
GameObject loginBtnObject = new GameObject("LoginBtn");
loginBtnObject.transform.SetParent(mainObject.transform, false);
Button loginBtn = loginBtnObject.AddComponent<Button>();
// Because LoginBtn is inactive, `show` leaves it out and `click Main/LoginBtn` fails in Find,
// since GameObject.Find only returns active objects; this lasts until something activates the
// button.
loginBtnObject.SetActive(false);

// These handlers are attached before Main is added, so any result event raised from Main's
// start-up is printed as well.
FenreNixT.InitRetEvent += ret => PrintEvent("InitRetEvent", ret);
FenreNixT.UrlRetEvent += ret => PrintEvent("UrlRetEvent", ret);
FenreNixT.AreaListRetEvent += ret => PrintEvent("AreaListRetEvent", ret);
FenreNixT.ProductListRetEvent += ret => PrintEvent("ProductListRetEvent", ret);
FenreNixT.PayRetEvent += ret => PrintEvent("PayRetEvent", ret);
FenreNixTLogin.LoginRetEvent += ret => PrintEvent("LoginRetEvent", ret);
FenreNixTLogin.BindRetEvent += ret => PrintEvent("BindRetEvent", ret);

global::Main main = mainObject.AddComponent<global::Main>();
main.LoginBtn = loginBtn;
loginBtn.onClick.AddListener(main.Login);
PlayerLoop.Step(10);

Console.WriteLine("commands: click <path> | type <path> <text> | key <KeyCode> | wait <seconds> | show | call <Type.Method> [args] | quit");
string line;
// Prompt always returns true. It sits in the condition only so that "> " is written before each
// read. The loop ends on end of input, when ReadLine gives null, or on `quit`.
while (Prompt() && (line = Console.ReadLine()) != null)
{
    // The line is split into at most three words, so the last word keeps its spaces. For example,
    // "call FenreNixT.SetLoginArea 1 1" gives ["call", "FenreNixT.SetLoginArea", "1 1"], and Run
    // splits the arguments again. "type Main/Name John Doe" keeps "John Doe" whole.
    string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0)
    {
        continue;
    }
    if (words[0] == "quit")
    {
        break;
    }
    try
    {
        Run(words);
    }
    catch (Exception e)
    {
        // Errors thrown by a method that Call invokes arrive wrapped by reflection, so the inner
        // message is shown when there is one. The loop then carries on with the next line.
        Console.WriteLine("error: " + (e.InnerException ?? e).Message);
    }
    // Every command is followed by this step, including a command that failed.
    PlayerLoop.Step(10);
}
return 0;

bool Prompt()
{
    Console.Write("> ");
    return true;
}

void Run(string[] words)
{
    // A missing second word becomes "". A bare `key`, `wait` or `call` then throws inside Run, and
    // the loop's catch reports it.
    string arg = words.Length > 1 ? words[1] : "";
    switch (words[0])
    {
        case "click":
            GameObject target = Find(arg);
            Selectable selectable = target.GetComponent<Selectable>();
            // A disabled Selectable is reported rather than clicked, so a disabled button never
            // receives the pointer event.
            if (selectable != null && !selectable.interactable)
            {
                Console.WriteLine(arg + " is not interactable");
            }
            else if (!ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler))
            {
                Console.WriteLine("nothing to click on " + arg);
            }
            break;
        case "type":
            InputField input = Find(arg).GetComponent<InputField>();
            input.Select();
            // The whole content is replaced. With no third word the field is cleared. A path
            // without an InputField throws a NullReferenceException here, which the loop reports.
            input.text = words.Length > 2 ? words[2] : "";
            break;
        case "key":
            // The KeyCode name is parsed ignoring case, so `key return` gives KeyCode.Return.
            Input.PressKey(Enum.Parse<KeyCode>(arg, true));
            break;
        case "wait":
            // InvariantCulture makes "0.5" read the same under any system locale.
            PlayerLoop.RunFor(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture));
            break;
        case "show":
            // Show starts below Canvas, so the paths it prints are exactly what Find and the click
            // and type commands accept.
            Show(GameObject.Find("Canvas").transform, "");
            break;
        case "call":
            Call(arg, words.Length > 2 ? words[2].Split(' ', StringSplitOptions.RemoveEmptyEntries) : new string[0]);
            break;
        default:
            Console.WriteLine("unknown command " + words[0]);
            break;
    }
}

// Paths are taken under Canvas, as `show` prints them.
GameObject Find(string path)
{
    GameObject found = GameObject.Find("Canvas/" + path);
    if (found == null)
    {
        throw new ArgumentException("no active object Canvas/" + path);
    }
    return found;
}

// Walks the hierarchy depth-first and prints each active object's path followed by state tags. For
// example, a child Title with Text "Hello" under Main prints `Main/Title "Hello"`.
void Show(Transform parent, string prefix)
{
    for (int i = 0; i < parent.childCount; i++)
    {
        Transform child = parent.GetChild(i);
        // Skipping here also skips the whole subtree, because the recursive call comes later in
        // the loop body. Inactive objects would fail in Find anyway.
        if (!child.gameObject.activeSelf)
        {
            continue;
        }
        string path = prefix + child.name;
        StringBuilder states = new StringBuilder();
        Text text = child.GetComponent<Text>();
        if (text != null && !string.IsNullOrEmpty(text.text))
        {
            states.Append(" \"" + text.text + "\"");
        }
        InputField inputField = child.GetComponent<InputField>();
        if (inputField != null)
        {
            states.Append(" [input: " + inputField.text + "]");
        }
        Toggle toggle = child.GetComponent<Toggle>();
        if (toggle != null)
        {
            states.Append(toggle.isOn ? " [on]" : " [off]");
        }
        Selectable selectable = child.GetComponent<Selectable>();
        if (selectable != null && !selectable.interactable)
        {
            states.Append(" [disabled]");
        }
        Image image = child.GetComponent<Image>();
        if (image != null && image.sprite != null)
        {
            // The size printed is that of the sprite's texture, not of the sprite rect.
            states.Append(" [image " + image.sprite.texture.width + "x" + image.sprite.texture.height + "]");
        }
        Browser browser = child.GetComponent<Browser>();
        if (browser != null)
        {
            states.Append(" [browser: " + browser.Url + "]");
        }
        Console.WriteLine(path + states);
        Show(child, path + "/");
    }
}

// A public static SDK call, e.g. `call CalvoRix.FenreNixT.GetAreaConfig` or `call FenreNixT.SetLoginArea 1 1`.
void Call(string name, string[] args)
{
    // Trace for `call FenreNixT.SetLoginArea 1 1`: dot is 9, typeName is "FenreNixT", and the
    // method name is "SetLoginArea". A name with no dot gives -1, and Substring then throws, which
    // the loop reports.
    int dot = name.LastIndexOf('.');
    string typeName = name.Substring(0, dot);
    Assembly sdk = typeof(FenreNixT).Assembly;
    // Assembly.GetType needs the full name, such as CalvoRix.FenreNixT. When that fails, the SDK
    // assembly's types are scanned by short name, and the first match wins.
    Type type = sdk.GetType(typeName) ?? sdk.GetTypes().FirstOrDefault(t => t.Name == typeName || t.FullName == typeName);
    // The first public static overload with that name is taken if it has at least as many
    // parameters as were given and every parameter past them has a default. GetMethods returns
    // methods in no fixed order, so the choice between two such overloads is not fixed.
    MethodInfo method = type?.GetMethods(BindingFlags.Public | BindingFlags.Static)
        .FirstOrDefault(m => m.Name == name.Substring(dot + 1) && m.GetParameters().Length >= args.Length
            && m.GetParameters().Skip(args.Length).All(p => p.HasDefaultValue));
    if (method == null)
    {
        Console.WriteLine("no public static method " + name + " taking " + args.Length + " arguments");
        return;
    }
    // Given arguments are converted from strings by position, and left-off parameters take their
    // declared defaults. A parameter type that Convert.ChangeType can't reach from a string, such
    // as an enum, throws here.
    object[] values = method.GetParameters().Select((p, i) => i < args.Length
        ? Convert.ChangeType(args[i], p.ParameterType, System.Globalization.CultureInfo.InvariantCulture) : p.DefaultValue).ToArray();
    object result = method.Invoke(null, values);
    if (method.ReturnType != typeof(void))
    {
        // A string result is printed raw. Anything else, including null, is printed as JSON with
        // enums as names.
        Console.WriteLine("returned: " + (result as string ?? JsonConvert.SerializeObject(result, new StringEnumConverter())));
    }
}

void PrintEvent(string name, object ret)
{
    // StringEnumConverter prints enum fields as their names, not as numbers.
    Console.WriteLine("event " + name + ": " + JsonConvert.SerializeObject(ret, new StringEnumConverter()));
}
