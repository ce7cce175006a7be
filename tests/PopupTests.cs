/*
 * Tests of the popup manager through its content classes: each throws a popup, usually runs a
 * frame so its Start hooks the buttons, taps through SceneTest.Input and checks callbacks, fields
 * and IsPopupOpen.
 */
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class PopupTests : SceneTest
{
    [Fact]
    public void TextInputHandsOnTheTextOrCancels()
    {
        string typed = null;
        bool cancelled = false;
        int closed = 0;
        Manager.OnPopupClosed = () => closed++;
        Manager.throwTextInputPopup(Cp_TextInput.eMode.password, () => cancelled = true, text => typed = text);
        // Without this frame the buttons have no input delegate yet, and Input would do nothing.
        Engine.Step();
        var popup = Object.FindObjectOfType<Cp_TextInput>();
        Assert.True(popup.txt_Input.password);
        popup.txt_Input.Text = "secret";
        Input(popup.btn_Ok);
        Assert.Equal("secret", typed);
        Assert.False(Manager.IsPopupOpen);

        Manager.throwTextInputPopup(Cp_TextInput.eMode.text, () => cancelled = true, text => typed = text);
        Engine.Step();
        popup = Object.FindObjectOfType<Cp_TextInput>();
        Assert.False(popup.txt_Input.password);
        Input(popup.btn_Cancel);
        Assert.True(cancelled);
        // typed keeps the first popup's text: Cancel never calls the OK callback.
        Assert.Equal("secret", typed);
        Assert.Equal(2, closed);
        Assert.False(Manager.IsPopupOpen);
    }

    [Fact]
    public void SingleTextClosesAfterItsLifetimeButNotAPopupThrownOverIt()
    {
        Manager.throwSingleTextPopup("Saved", 1);
        Assert.Equal("Saved", Object.FindObjectOfType<Cp_SingleText>().txt_Desc.Text);
        // 0.9 s of 1/60 s frames stays under the 1 s lifetime; 0.2 s more brings it to 1.1 s, past
        // it.
        Engine.Run(0.9f);
        Assert.True(Manager.IsPopupOpen);
        Engine.Run(0.2f);
        Assert.False(Manager.IsPopupOpen);

        Manager.throwSingleTextPopup("Saved", 1);
        Engine.Run(0.5f);
        Manager.throwErrorPopup("Over it", null);
        Engine.Run(1);
        Assert.True(Manager.IsPopupOpen);
    }

    [Fact]
    public void ErrorOkCallsBackAndClosesOnATapOnly()
    {
        bool ok = false;
        Manager.throwErrorPopup("No connection", () => ok = true);
        Engine.Step();
        var popup = Object.FindObjectOfType<Cp_Error>();
        Assert.Equal("No connection", popup.txt_Desc.Text);
        // closeOnTap returns false for anything but TAP, so a PRESS neither closes the popup nor
        // calls back.
        Input(popup.btn_Ok, POINTER_INFO.INPUT_EVENT.PRESS);
        Assert.True(Manager.IsPopupOpen);
        Input(popup.btn_Ok);
        Assert.True(ok);
        Assert.False(Manager.IsPopupOpen);
    }

    [Fact]
    public void ConfirmButtonsCallTheirOwnCallbacks()
    {
        string pressed = "";
        foreach (bool ok in new[] { true, false })
        {
            Manager.throwConfirmPopup("Sure?", () => pressed += "cancel ", () => pressed += "ok ");
            Engine.Step();
            var popup = Object.FindObjectOfType<Cp_Confirm>();
            Input(ok ? popup.btn_Ok : popup.btn_Cancel);
        }
        Assert.Equal("ok cancel ", pressed);
    }

    [Fact]
    public void ANewThrowReplacesThePopupAfterTheFrame()
    {
        Manager.throwErrorPopup("first", null);
        Engine.Step();
        Manager.throwConfirmPopup("second", null, null);
        Engine.Step();
        // Checked after the frame, which is when the stub kills what Destroy queued.
        Assert.Null(Object.FindObjectOfType<Cp_Error>());
        Assert.NotNull(Object.FindObjectOfType<Cp_Confirm>());
    }

    [Theory]
    [InlineData(320, 2f)]
    [InlineData(132, 1f)]
    public void PopupIsDoubledOnAPhone(float dpi, float scale)
    {
        Screen.dpi = dpi;
        Manager.throwErrorPopup("scaled", null);
        // No frame is needed for the scale; 320 dpi gives a 4.6-inch diagonal, a phone, and 132
        // dpi about 11.1 inches, not one.
        Assert.Equal(new Vector3(scale, scale, 1), Object.FindObjectOfType<CommonPopup>().transform.localScale);
    }

    [Fact]
    public void BackgroundTapCallsTheWatcherAndClosesNothing()
    {
        bool eaten = false;
        Assert.False(Manager.addBackgroundTapWatcher(() => eaten = true));
        Manager.throwErrorPopup("tap around", null);
        // With no popup open the watcher is refused; once one is open it is taken.
        Assert.True(Manager.addBackgroundTapWatcher(() => eaten = true));
        Engine.Step();
        Input(Object.FindObjectOfType<CommonPopup>().btn_Background);
        Assert.True(eaten);
        Assert.True(Manager.IsPopupOpen);
    }
}
