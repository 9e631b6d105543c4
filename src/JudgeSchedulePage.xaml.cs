/*
 * Fetches all game nights from the API, awaits each one's schedule in turn, then sets the list as
 * judgeScheduleElement's items.
 */
using ObdeTra.Model;
using System.Collections.Generic;
using ObdeTra.Lib;

namespace ObdeTra;

public partial class JudgeSchedulePage : ContentPage
{
    public List<Gamenight> JudgeScheduleItems { get; set; }
    public JudgeSchedulePage()
    {
        BindingContext = this;
        getGamenights();
        InitializeComponent();


    }

    public async void getGamenights()
    {
        // getting all gamenights
        JudgeScheduleItems = await new NorvaTiaApiClient().getGameNights();

        // getting all schedules
        foreach (var gn in JudgeScheduleItems)
        {
            await gn.getSchedule();
        }

        // Items are assigned only after every schedule has loaded, so the list is never shown
        // partly filled.
        judgeScheduleElement.ItemsSource = JudgeScheduleItems;
    }
}
