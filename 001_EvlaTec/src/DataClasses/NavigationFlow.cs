/*
 * Pairs the action being left with the action to go to. PopupAction is not set by the constructor,
 * so it keeps the enum's default value until assigned.
 */
using EvlaTec.Core.Common.Enumes;

namespace EvlaTec.DataClasses
{
    public class NavigationFlow
    {
        public NavigationFlow(NavigationAction currentAction, NavigationAction nextAction)
        {
            CurrentAction = currentAction;
            NextAction = nextAction;
        }
        public NavigationAction CurrentAction { get; set; }
        public NavigationAction NextAction { get; set; }
        public PopupNavigationAction PopupAction { get; set; }       
    }
}
