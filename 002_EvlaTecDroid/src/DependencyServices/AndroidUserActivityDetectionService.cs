/*
 * Holds the latest detected user activity type for shared code and forwards start and stop
 * requests to delegates given at construction. DetectedActivitiesIntentService writes the value
 * through SetCurrentActivityType from a worker thread. GetCurrentActivity returns whatever was
 * written last, or Unknown before any result.
 */
using System;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Interfaces.Helpers;
using EvlaTec.Core.Interfaces.PlatformSpecific;
using EvlaTec.Droid.Helpers;
using EvlaTec.Droid.Services.BackgroundServices;
using Xamarin.Forms;

namespace EvlaTec.Droid.DependencyServices
{
    #region DependencyServices

    internal class AndroidUserActivityDetectionService : IUserActivityDetectionService
    {
        private UserActivityType m_CurrentUserActivityType;

        private Action m_StartService;
        private Action m_StopService;

        /// <summary>
        /// Either delegate may be null. StartService then does nothing, and StopService only resets
        /// the state.
        /// </summary>
        public AndroidUserActivityDetectionService(Action startService, Action stopService)
        {
            SetCurrentActivityType(UserActivityType.Unknown);

            m_StartService = startService;
            m_StopService = stopService;
        }

        public UserActivityType GetCurrentActivity()
        {
            return m_CurrentUserActivityType;
        }

        public void SetCurrentActivityType(UserActivityType activityType)
        {
            m_CurrentUserActivityType = activityType;
        }

        public void StartService()
        {
            m_StartService?.Invoke();
        }

        public void StopService()
        {
            m_StopService?.Invoke();
            // Resets to Unknown after stopping, so a reading from before the stop is not reported
            // afterwards.
            SetCurrentActivityType(UserActivityType.Unknown);
        }
    }
    #endregion DependencyServices
}
