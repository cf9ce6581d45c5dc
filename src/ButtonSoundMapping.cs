/*
 * Serializable pairing of a button sound type with its press and release sounds.
 */
using System;

[Serializable]
public class ButtonSoundMapping
{
    public ButtonSoundType type;
    public Sound onPress;
    public Sound onRelease;
}
