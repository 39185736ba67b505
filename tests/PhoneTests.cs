/*
 * Exercises PhoneController on its own. The constructor builds a phone wired to a subtitle UI and
 * a Cord child, and it counts OnCallCompleted raises. Each test loads a call built by Call and
 * then advances time. The tests check subtitle timing, the ring limit, a repeated ForceIgnore and
 * ResetPhone.
 */
using System.Collections.Generic;
using PickUpThePhone.Data;
using PickUpThePhone.Phone;
using PickUpThePhone.UI;
using TMPro;
using UnityEngine;
using Xunit;

public class PhoneTests
{
    private PhoneController phone;
    private TextMeshProUGUI subtitle;
    /// <summary>
    /// Counts OnCallCompleted raises. Each test expects it to reach exactly 1 once its call ends
    /// and never to go higher.
    /// </summary>
    private int completed;

    public PhoneTests()
    {
        Engine.Start("Test", () =>
        {
            subtitle = RoomScene.Create("Subtitle").AddComponent<TextMeshProUGUI>();
            var subtitles = RoomScene.Create("Canvas").AddComponent<SubtitleUI>();
            // The UI and phone fields are set by name through Engine.Serialize rather than through
            // a public API.
            Engine.Serialize(subtitles, "subtitleText", subtitle);
            phone = RoomScene.Create("Phone").AddComponent<PhoneController>();
            RoomScene.Create("Cord", phone.transform);
            Engine.Serialize(phone, "subtitleUI", subtitles);
            // Names the children the phone hides. The third test expects Cord to be inactive
            // before any call loads.
            Engine.Serialize(phone, "childObjectsToHide", new List<string> { "Cord" });
        });
        phone.OnCallCompleted += () => completed++;
    }

    /// <summary>
    /// Builds a call whose voice message holds the given lines. The speaker name becomes the prefix
    /// of every subtitle shown.
    /// </summary>
    private static PhoneCallData Call(int maxRings, params SubtitleEntry[] lines)
    {
        var call = ScriptableObject.CreateInstance<PhoneCallData>();
        call.maxRings = maxRings;
        call.voiceMessage = new VoiceMessage { speakerName = "Голос", subtitles = new List<SubtitleEntry>(lines) };
        return call;
    }

    [Fact]
    public void PickedUpCall_ShowsEachSubtitleAtItsTime_ThenFinishes()
    {
        phone.LoadCall(Call(0,
            new SubtitleEntry { startTime = 1f, endTime = 2f, text = "Алло?" },
            new SubtitleEntry { startTime = 3f, endTime = 6f, text = "Не оборачивайся." }));
        var audio = phone.GetComponent<AudioSource>();
        Assert.Equal(PhoneState.Ringing, phone.State);
        Assert.True(audio.isPlaying);
        Assert.Equal(1f, audio.clip.length);

        Scenes.Use("Phone");
        Assert.Equal(PhoneState.Playing, phone.State);
        // Nothing shows until the first line's startTime of 1 s.
        Assert.Equal(string.Empty, subtitle.text);
        Engine.Run(1.5f);
        Assert.Equal("Голос: Алло?", subtitle.text);
        // At 2.5 s the first line has ended (endTime 2) and the second has not begun (startTime
        // 3), so the text is empty.
        Engine.Run(1f);
        Assert.Equal(string.Empty, subtitle.text);
        // At 5.5 s the second line shows. Completion is not raised yet because its endTime is 6.
        Engine.Run(3f);
        Assert.Equal("Голос: Не оборачивайся.", subtitle.text);
        Assert.Equal(0, completed);

        // At 6.1 s the message is over. The phone reports Finished, hides the subtitle object and
        // raises completion exactly once.
        Engine.Run(0.6f);
        Assert.Equal(PhoneState.Finished, phone.State);
        Assert.False(subtitle.gameObject.activeSelf);
        Assert.Equal(1, completed);
    }

    [Fact]
    public void MaxRings_StopsRingingAfterThatManyRingsAsIgnored()
    {
        phone.LoadCall(Call(2));

        // With maxRings 2 the phone still rings at 5.9 s and is Ignored by 6.1 s. Reaching the
        // limit also counts as a completed call.
        Engine.Run(5.9f);
        Assert.Equal(PhoneState.Ringing, phone.State);
        Engine.Run(0.2f);
        Assert.Equal(PhoneState.Ignored, phone.State);
        Assert.Equal(1, completed);
    }

    [Fact]
    public void ForceIgnoreCompletesOnce_ResetRaisesNothing_ConfiguredChildrenHidden()
    {
        Assert.False(phone.transform.Find("Cord").gameObject.activeSelf);
        phone.LoadCall(Call(0));

        phone.ForceIgnore();
        // A second ForceIgnore must not raise completion again.
        phone.ForceIgnore();
        Assert.Equal(PhoneState.Ignored, phone.State);
        Assert.False(phone.GetComponent<AudioSource>().isPlaying);
        Assert.Equal(1, completed);

        // ResetPhone returns the phone to Idle without raising completion, so the count stays at
        // 1.
        phone.ResetPhone();
        Assert.Equal(PhoneState.Idle, phone.State);
        Assert.Equal(1, completed);
    }
}
