/*
 * Builds the screen with RaceSetup.BuildUi and checks the progress bar and the tap sound: Value
 * moves the fill toward its target width over time, setValueNoTween sets it at once with a clamp
 * and a colour band, and OnPointerClick plays the sound named by tapSoundName through AudioPlayer.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// The screen that RaceSetup.BuildUi builds: a progress bar whose fill is 200 wide, and a tap button.
public class UiTests
{
    [Fact]
    public void ValueMovesTheFillStepByStepAndOnAHiddenBarOnlyOnceShownAndSet()
    {
        (UIProgressBar bar, UITapSound tap) = RaceSetup.BuildUi();
        Engine.Step();
        RectTransform fill = bar.imgFill.rectTransform;
        bar.MaxValue = 10;

        // Value 5 of 10 targets a width of 100; each fixed step grows the fill by 200 /
        // maxDuration × fixedDeltaTime, so it arrives after maxDuration / 2.
        bar.Value = 5;
        Assert.Equal(200 / bar.maxDuration * Time.fixedDeltaTime, fill.sizeDelta.x, 3);
        Engine.Run(bar.maxDuration / 2);
        Assert.Equal(100, fill.sizeDelta.x, 3);

        bar.gameObject.SetActive(false);
        // A value set while the bar is hidden does not move the fill; once shown and set again, 2
        // of 10 gives 40.
        bar.Value = 2;
        Engine.Run(1f);
        Assert.Equal(100, fill.sizeDelta.x, 3);
        bar.gameObject.SetActive(true);
        bar.Value = 2;
        Engine.Run(1f);
        Assert.Equal(40, fill.sizeDelta.x, 3);
    }

    [Fact]
    public void SetValueNoTweenClampsAndColoursTheFill()
    {
        (UIProgressBar bar, UITapSound tap) = RaceSetup.BuildUi();
        Engine.Step();
        bar.MaxValue = 10;

        // 25 clamps to the maximum of 10: full width and green; 4 gives orange; -3 clamps to 0 and
        // turns the fill red.
        bar.setValueNoTween(25);
        Assert.Equal(10, bar.Value);
        Assert.Equal(200, bar.imgFill.rectTransform.sizeDelta.x);
        Assert.Equal(Color.green, bar.imgFill.color);
        bar.setValueNoTween(4);
        Assert.Equal(new Color(1, 0.5f, 0, 1), bar.imgFill.color);
        bar.setValueNoTween(-3);
        Assert.Equal(0, bar.Value);
        Assert.Equal(Color.red, bar.imgFill.color);
    }

    [Fact]
    public void TapPlaysItsNamedSoundAndNothingForAnUnknownName()
    {
        (UIProgressBar bar, UITapSound tap) = RaceSetup.BuildUi();
        Engine.Step();
        AudioSource sound = AudioPlayer.instance.GetComponentInChildren<AudioSource>();

        tap.OnPointerClick(new PointerEventData());
        Assert.True(sound.isPlaying);
        Assert.Equal("tap", sound.clip.name);

        sound.Stop();
        // An unknown name plays nothing.
        tap.tapSoundName = "nope";
        tap.OnPointerClick(new PointerEventData());
        Assert.False(sound.isPlaying);
    }
}
