/*
 * Holds the callbacks and labels for positive, negative, neutral and fb buttons plus an icon
 * action, handed out as one lazily created shared instance.
 */
using System;

public class ButtonOptions
{
    private static ButtonOptions self;

    public Action                positiveButtonAction;
    public Action                negativeButtonAction;
    public Action                neutralButtonAction;
    public Action                iconAction;
    public Action                fbButtonAction;

    public string                positiveButtonText;
    public string                negativeButtonText;
    public string                neutralButtonText;
    public string                fbButtonText;

    public static ButtonOptions GetSharedInstance()
    {
        if (self == null)
        {
            self = new ButtonOptions();
        }

        // Every call clears all fields, so settings from an earlier caller are wiped. Fill the
        // instance right after getting it, before anything else calls this.
        self.Reset();

        return self;
    }

    public void Reset()
    {
        positiveButtonAction = null;
        negativeButtonAction = null;
        neutralButtonAction = null;
        iconAction = null;
        fbButtonAction = null;

        positiveButtonText = null;
        negativeButtonText = null;
        neutralButtonText = null;
        fbButtonText = null;
    }
}
