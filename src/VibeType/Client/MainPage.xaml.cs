/*
 * A counter page: each button click adds one to a count, writes it on the button and has screen
 * readers announce the new text.
 */
using System;
using Microsoft.Maui.Accessibility;
using Microsoft.Maui.Controls;

namespace VibeType.Client;

public partial class MainPage : ContentPage
{
    private int count;

    public MainPage()
    {
        InitializeComponent();
    }

    private void OnCounterClicked(object sender, EventArgs e)
    {
        count++;

        // The singular "time" is used only when the count is exactly 1.
        if (count == 1)
            CounterBtn.Text = $"Clicked {count} time";
        else
            CounterBtn.Text = $"Clicked {count} times";

        SemanticScreenReader.Announce(CounterBtn.Text);
    }
}
