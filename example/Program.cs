/*
 * Builds the menu and main scenes in code, loads the menu, then reads console commands and replays
 * what the scenes' UI would send: button clicks load scenes, a slider value changes sensitivity,
 * and joints are switched off or on. The "run" command steps the engine and prints each joint's
 * displayed values, its three arrows' placement and the graph's newest point. The Joints
 * dictionary is the state these steps share: BuildMain fills it, BuildMenu clears it, and RunFrame
 * and the sensitivity, disable and enable commands read it. Scenes must be registered before the
 * first LoadScene, which throws for an index that has no builder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Vectrosity;
using Windows.Kinect;

/// <summary>
/// The host's part: registers the two scenes as the project's scene files hold them, runs frames,
/// and turns typed commands into the events that the scene's buttons and slider would send.
/// </summary>
public static class Program
{
    /// <summary>
    /// The tracked joints of the main scene and their masses in kg.
    /// </summary>
    public static readonly Dictionary<JointType, float> TrackedJoints = new Dictionary<JointType, float> { { JointType.HandRight, 0.5f }, { JointType.HandLeft, 0.5f } };
    /// <summary>
    /// This is the order in which RunFrame prints the arrows, and each name must match a child made
    /// in BuildMain, since Arrow looks them up by name.
    /// </summary>
    public static readonly string[] ArrowNames = { "PositionArrow", "VelocityArrow", "MomentumArrow" };

    /// <summary>
    /// The main scene's joints by name, kept here since GameObject.Find skips disabled ones.
    /// </summary>
    public static Dictionary<string, KinematicJoint> Joints = new Dictionary<string, KinematicJoint>();

    /// <summary>
    /// Index 0 is what the menu button loads and index 1 what the start button loads; RunFrame
    /// treats only scene 1 as having joints.
    /// </summary>
    public static void RegisterScenes()
    {
        Engine.RegisterScene(0, BuildMenu);
        Engine.RegisterScene(1, BuildMain);
    }

    public static void BuildMenu()
    {
        // The menu has no joints, so after going back to it, disable and enable find no entry and
        // report an error instead of reaching the old scene's objects.
        Joints.Clear();
        new GameObject("Start Button").AddComponent<LoadMainSceneOnClick>();
    }

    public static void BuildMain()
    {
        GameObject bodySourceManager = new GameObject("BodySourceManager");
        bodySourceManager.AddComponent<BodySourceManager>();
        PlayerRecognizer recognizer = new GameObject("PlayerRecognizer").AddComponent<PlayerRecognizer>();
        // A serialized field, set as the scene loader would
        typeof(PlayerRecognizer).GetField("BodySourceManager", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(recognizer, bodySourceManager);
        // The slider, buttons, canvas and axis are made before any joint, so they already exist
        // when AddComponent runs each arrow's Awake and OnEnable.
        new GameObject("Sensitivity Slider").AddComponent<Slider>().value = 1f;
        new GameObject("Menu Button").AddComponent<LoadSceneOnClick>();
        new GameObject("VectorCanvas");
        new GameObject("VerticalAxis").AddComponent<VerticalAxis>();

        Joints.Clear();
        foreach (KeyValuePair<JointType, float> tracked in TrackedJoints)
        {
            // The object is named after its JointType, for example "HandRight", and that name is
            // the key that "disable HandRight" uses.
            GameObject jointObject = new GameObject(tracked.Key.ToString());
            KinematicJoint joint = jointObject.AddComponent<KinematicJoint>();
            joint.JointType = tracked.Key;
            joint.Mass = tracked.Value;
            Joints[jointObject.name] = joint;
            // The hierarchy is joint, then Arrows, then the three arrows; the position arrow's two
            // handles are made before its component is added, so they exist when AddComponent
            // calls its Awake.
            GameObject arrows = Child("Arrows", jointObject);
            GameObject positionArrow = Child("PositionArrow", arrows);
            Child("ArrowBaseHandle", positionArrow);
            Child("ArrowHeadHandle", positionArrow);
            positionArrow.AddComponent<PositionArrow>();
            Child("VelocityArrow", arrows).AddComponent<VelocityArrow>();
            Child("MomentumArrow", arrows).AddComponent<MomentumArrow>();
        }
    }

    /// <summary>
    /// Setting transform.parent also puts the child in the parent's children list, which
    /// Transform.Find searches.
    /// </summary>
    private static GameObject Child(string name, GameObject parent)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }

    /// <summary>
    /// If there is no "Arrows" child, the first Find gives null and the second call throws
    /// NullReferenceException.
    /// </summary>
    public static Transform Arrow(KinematicJoint joint, string name)
    {
        return joint.transform.Find("Arrows").Find(name);
    }

    public static void Main()
    {
        RegisterScenes();
        // Loading builds the menu's objects; the Frame that follows runs their Start.
        SceneManager.LoadScene(0);
        Engine.Frame();
        Console.WriteLine("menu: start, menu, run [N], sensitivity X, disable JOINT, enable JOINT, reset");
        string line;
        // ReadLine gives null at the end of input, which ends the program.
        while ((line = Console.ReadLine()) != null)
        {
            // Any failure in a command, such as a bad number, an unknown joint or an object that
            // this scene lacks, is printed, and the loop goes on.
            try { Execute(line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries)); }
            catch (Exception e) { Console.WriteLine(e.GetType().Name + ": " + e.Message); }
        }
    }

    private static void Execute(string[] command)
    {
        if (command.Length == 0) { return; }
        switch (command[0])
        {
            case "start":
                Find("Start Button").GetComponent<LoadMainSceneOnClick>().LoadSceneByIndex(1);
                Console.WriteLine("scene " + Engine.sceneIndex);
                break;
            case "menu":
                Find("Menu Button").GetComponent<LoadSceneOnClick>().LoadByIndex(0);
                Console.WriteLine("scene " + Engine.sceneIndex);
                break;
            case "run":
                if (command.Length > 1)
                {
                    // "run 3" runs three frames; zero or a negative count runs none.
                    for (int i = int.Parse(command[1]); i > 0; i--) { RunFrame(); }
                }
                else
                {
                    // Without a count, frames run until the default sensor stops being available;
                    // if it is never available, no frame runs.
                    while (KinectSensor.GetDefault().IsAvailable) { RunFrame(); }
                }
                break;
            case "sensitivity":
                // The stub slider raises no change event, so after the value is set, each arrow's
                // UpdateSensitivity is called by hand. The invariant culture makes "0.5" parse the
                // same under every locale.
                Find("Sensitivity Slider").GetComponent<Slider>().value = float.Parse(command[1], CultureInfo.InvariantCulture);
                foreach (KinematicJoint joint in Joints.Values)
                {
                    Arrow(joint, "PositionArrow").GetComponent<PositionArrow>().UpdateSensitivity();
                    Arrow(joint, "VelocityArrow").GetComponent<VelocityArrow>().UpdateSensitivity();
                    Arrow(joint, "MomentumArrow").GetComponent<MomentumArrow>().UpdateSensitivity();
                }
                break;
            case "disable":
                // A name missing from Joints throws KeyNotFoundException, which Main prints.
                Joints[command[1]].DisableJoint();
                break;
            case "enable":
                Joints[command[1]].EnableJoint();
                break;
            case "reset":
                Find("PlayerRecognizer").GetComponent<PlayerRecognizer>().resetPlayer();
                break;
            default:
                Console.WriteLine("unknown command: " + command[0]);
                break;
        }
    }

    // The object that a command's button or slider sits on, which only one of the scenes has.
    private static GameObject Find(string name)
    {
        // Only objects that are active in the hierarchy are found, so a button from the other
        // scene is never matched.
        GameObject found = GameObject.Find(name);
        if (found == null) { throw new InvalidOperationException("No \"" + name + "\" in scene " + Engine.sceneIndex + "."); }
        return found;
    }

    private static void RunFrame()
    {
        // The count is read before Frame increments it. The first Frame in Main is frame 0, so the
        // first "run" prints frame 1.
        int frame = Engine.frameCount;
        Engine.Frame();
        if (Engine.sceneIndex != 1)
        {
            Console.WriteLine("frame " + frame + " menu");
            return;
        }
        Console.WriteLine("frame " + frame + " player " + PlayerRecognizer.playerIndex);
        foreach (KeyValuePair<string, KinematicJoint> pair in Joints)
        {
            KinematicJoint joint = pair.Value;
            // Disabled joints are still listed, marked "(disabled)", because Joints keeps them.
            Console.WriteLine("  " + pair.Key + (joint.gameObject.activeSelf ? "" : " (disabled)") + " position " + Text(joint.DisplayedPosition) + " velocity " + Text(joint.DisplayedVelocity)
                + " acceleration " + Text(joint.DisplayedAcceleration) + " momentum " + Text(joint.DisplayedMomentum));
            foreach (string name in ArrowNames)
            {
                Transform arrow = Arrow(joint, name);
                // The position arrow's length is its base's scale.
                Vector3 scale = name == "PositionArrow" ? arrow.Find("ArrowBaseHandle").localScale : arrow.localScale;
                Console.WriteLine("    " + name + " at " + Text(arrow.localPosition) + " z " + arrow.localEulerAngles.z.ToString("F1", CultureInfo.InvariantCulture) + " scale " + Text(scale));
            }
        }
        // The last entry of the list is the newest point drawn.
        List<Vector2> drawn = VectorLine.drawn["SineLine"];
        Vector2 newest = drawn[drawn.Count - 1];
        Console.WriteLine("  graph x " + GameObject.Find("VerticalAxis").GetComponent<VerticalAxis>().xPos.ToString("F1", CultureInfo.InvariantCulture)
            + " newest (" + newest.x.ToString("F1", CultureInfo.InvariantCulture) + ", " + newest.y.ToString("F1", CultureInfo.InvariantCulture) + ")");
    }

    private static string Text(CameraSpacePoint p)
    {
        // Camera-space values are in metres and are printed to three decimals; the Vector3
        // overload below prints arrow-space values to one decimal.
        return string.Format(CultureInfo.InvariantCulture, "({0:F3}, {1:F3}, {2:F3})", p.X, p.Y, p.Z);
    }

    private static string Text(Vector3 v)
    {
        return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", v.x, v.y, v.z);
    }
}
