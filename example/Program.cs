using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The start: builds the race scene and runs it frame by frame, as Unity would, printing with the
/// time what happens to the cars and the props.
/// </summary>
public static class Program
{
    const string Usage = "usage: dotnet run --project example -- PROP [ai] | ui\n"
        + "  PROP: Random, Bomb, Magnet, Missile, Boost or Dynamite; the player drives through an item box\n"
        + "        of that prop and presses Q, or with ai the AI car behind the player takes the box\n"
        + "  ui:   drives a progress bar and taps a button";
    static readonly string[] propNames = { "Random", "Bomb", "Magnet", "Missile", "Boost", "Dynamite" };

    public static int Main(string[] args)
    {
        if (args.Length == 1 && args[0] == "ui")
        {
            RunUi();
            return 0;
        }
        if (args.Length < 1 || args.Length > 2 || !propNames.Contains(args[0]) || (args.Length == 2 && args[1] != "ai"))
        {
            Console.WriteLine(Usage);
            return 2;
        }
        RunRace((PropType)Enum.Parse(typeof(PropType), args[0]), args.Length == 2);
        return 0;
    }

    static void RunRace(PropType type, bool ai)
    {
        RaceSetup race = RaceSetup.Build(type, ai);
        Print("race starts: item box of " + type + (ai ? ", ahead of AI 1" : ", ahead of the player"));
        PropOfCar player = race.player.GetComponent<PropOfCar>();
        var seen = new Dictionary<string, string>();
        float pressAt = float.MaxValue;
        for (int frame = 0; frame < 600; frame++)
        {
            Engine.Step();
            if (!ai && pressAt == float.MaxValue && player.prop != null)
            {
                pressAt = Time.time + 0.5f;
            }
            if (Time.time >= pressAt)
            {
                Print("player presses Q");
                Input.Press(KeyCode.Q);
                pressAt = float.PositiveInfinity;
            }
            foreach ((string what, string state, string detail) in Observe(race))
            {
                if (!seen.TryGetValue(what, out string before) || before != state)
                {
                    Print(what + ": " + state + detail);
                    seen[what] = state;
                }
            }
        }
        Print("race ends");
    }

    // What can be seen of the cars and the props this frame; a line is printed when a state changes.
    static IEnumerable<(string what, string state, string detail)> Observe(RaceSetup race)
    {
        PropOfCar player = race.player.GetComponent<PropOfCar>();
        Aiming aiming = race.player.transform.Find("Self/rc/PropRsy/PropRsy").GetComponent<Aiming>();
        yield return Seen("item box", !race.box.gameObject.activeSelf ? "gone" : race.box.box.gameObject.activeSelf ? "standing" : "burst");
        yield return Seen("player holds", player.prop == null ? "nothing" : player.prop.type.ToString());
        yield return Seen("prop button", player.inputProp.GetComponent<Image>().sprite.name);
        yield return Seen("lock-on", aiming.Target == null ? "none" : aiming.Target.name,
            GameUI.instance.AimingTip.gameObject.activeSelf ? ", tip shown at " + GameUI.instance.AimingTip.position : ", tip hidden");
        string fired = string.Join(", ", UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null && t.name.EndsWith("(Clone)"))
            .Select(t => t.name + (t.GetComponent<AIAutoAiming>()?.NowFire == true ? " launched" : "")));
        yield return Seen("props in play", fired == "" ? "none" : fired);
        foreach (XCarController car in race.aiCars.Append(race.player))
        {
            string state = car.state + (car.aniState == XcarAniState.Empty ? "" : ", " + car.aniState)
                + (car.transform.Find("Self/rc/Magnet Red_vfx").gameObject.activeSelf ? ", magnet beam on" : "")
                + (car.OutController ? ", pulled by its magnet" : "") + (car.GetComponent<XAICar>().InProp ? ", holding its prop" : "")
                + (car.currentSpeed > car.maxSpeed * 1.5f ? ", boosted" : "")
                + (car.transform.Find("FxBomb").gameObject.activeSelf ? ", mine blast shown" : "")
                + (car.transform.Find("Self/Meshes").GetComponent<BoxCollider>().enabled ? "" : ", body collider off");
            yield return Seen(car.name, state, ", speed " + car.GetComponent<Rigidbody>().velocity.magnitude.ToString("F1"));
        }
    }

    static (string, string, string) Seen(string what, string state, string detail = "")
    {
        return (what, state, detail);
    }

    static void RunUi()
    {
        (UIProgressBar bar, UITapSound tap) = RaceSetup.BuildUi();
        Engine.Step();
        RectTransform fill = bar.imgFill.rectTransform;
        bar.MaxValue = 10;
        bar.Value = 5;
        Print("progress bar: MaxValue 10, Value = 5 (fill 200 wide at most)");
        for (int i = 0; i < 5; i++)
        {
            Engine.Run(0.1f);
            Print("fill width " + fill.sizeDelta.x.ToString("F1"));
        }
        bar.Value = 25;
        Engine.Run(1f);
        Print("Value = 25 is clamped to " + bar.Value + ": fill width " + fill.sizeDelta.x.ToString("F1"));
        bar.gameObject.SetActive(false);
        bar.Value = 2;
        Engine.Run(1f);
        Print("on the hidden bar, Value = 2 leaves the fill width at " + fill.sizeDelta.x.ToString("F1"));
        bar.gameObject.SetActive(true);
        foreach (float value in new[] { 8f, 4f, 2f })
        {
            bar.setValueNoTween(value);
            Print("setValueNoTween(" + value + "): fill width " + fill.sizeDelta.x.ToString("F1") + ", colour " + bar.imgFill.color);
        }
        AudioSource sound = AudioPlayer.instance.GetComponentInChildren<AudioSource>();
        tap.OnPointerClick(new PointerEventData());
        Print("tap on the button: plays " + (sound.isPlaying ? sound.clip.name : "nothing"));
        sound.Stop();
        tap.tapSoundName = "nope";
        tap.OnPointerClick(new PointerEventData());
        Print("tap with the sound name \"nope\": plays " + (sound.isPlaying ? sound.clip.name : "nothing"));
    }

    static void Print(string line)
    {
        Console.WriteLine("[" + Time.time.ToString("F2", System.Globalization.CultureInfo.InvariantCulture) + "s] " + line);
    }
}
