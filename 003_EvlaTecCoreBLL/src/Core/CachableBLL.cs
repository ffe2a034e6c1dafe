using EvlaTec.Core.Common;
using EvlaTec.Core.Interfaces.Helpers;
using EvlaTec.Core.Models.Entities.Core;
using AppSpedCore.Interfaces.Entities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace EvlaTec.Core.BLL.Core
{
    /// <summary>
    /// This class provides functionality to cache needed content by UI. It notifies subscribers when caching process is done based on needed data.
    /// </summary>
    /// <typeparam name="TOverview">Rappresent and overview for a entity or object that needs to be catched.</typeparam>
    /// <typeparam name="T">Content that needs to cached.</typeparam>
    public abstract class CachableBLL<TOverview,T> : IDisposable where T : BaseEntity where TOverview : IBaseEntity
    {
        public event EventHandler CachingCompleted;
        private IWebApiConnectivity m_WebApiConnectivity;
        private IEventLogger m_EventLogger;
        private Task m_ContentCachingTask;
        private CancellationTokenSource m_CancellationTokenOfCachingTask;
        
        /// <summary>
        /// Contain ids cached for given overviews.
        /// </summary>
        public ObservableCollection<int> CachedIds { get;  }

        /// <summary>
        /// Web service connectivity will be checked when caching processes start.
        /// </summary>
        protected bool IsWebServiceReachable => m_WebApiConnectivity.IsWebServiceReachable;

        /// <summary>
        /// Services are resolved at construction, so they must be registered before any derived
        /// class is created.
        /// </summary>
        public CachableBLL()
        {
            CachedIds = new ObservableCollection<int>();
            m_WebApiConnectivity = DependencyService.Get<IWebApiConnectivity>();
            m_EventLogger = DependencyService.Get<IEventLogger>();
        }

        /// <summary>
        /// Starts data caching process according to i.e. Web Service reachability
        /// </summary>
        /// <param name="overviews">To cache entities by given ids.</param>
        public void StartCaching(IReadOnlyList<TOverview> overviews)
        {
            // Returns as soon as the work is queued; completion is reported only through
            // CachingCompleted.
            try
            {
                // A run still going is cancelled, so it adds no more ids to the new run's list.
                m_CancellationTokenOfCachingTask?.Cancel();

                // CachedIds is cleared on the calling thread, so it is empty before the caching
                // task starts adding ids.
                CachedIds.Clear();

                m_CancellationTokenOfCachingTask = new CancellationTokenSource();
                 
                // Reachability is read once here, so the whole run uses either the web API or the
                // database, even if connectivity changes midway.
                CancellationToken cancellationToken = m_CancellationTokenOfCachingTask.Token;
                m_ContentCachingTask = Task.Run(async () => { await GetContentByOverviewsAsync(overviews, IsWebServiceReachable, cancellationToken); }, cancellationToken);

            }
            catch (Exception ex)
            {
                m_EventLogger.Error(ex, nameof(CachableBLL<TOverview, T>));
            }
        }

        /// <summary>
        /// Starts data caching process according to i.e. Web Service reachability. 
        /// The method is async, but can also be called synchronously.
        /// </summary>
        /// <param name="overviews">To cache entities by given ids.</param>
        public async Task StartCachingAsync(IReadOnlyList<TOverview> overviews)
        {
            try
            {
                CachedIds.Clear();
                // The run is kept with its token source, so Dispose can cancel it and wait for it.
                m_CancellationTokenOfCachingTask = new CancellationTokenSource();
                m_ContentCachingTask = GetContentByOverviewsAsync(overviews, IsWebServiceReachable, m_CancellationTokenOfCachingTask.Token);
                await m_ContentCachingTask;
            }
            catch (Exception ex)
            {
                m_EventLogger.Error(ex, nameof(CachableBLL<TOverview, T>));
            }
        }

        /// <summary>
        /// Compare method to check if a overview has related content,
        /// </summary>
        /// <param name="overview"> to compare with related content for that overview.</param>
        protected abstract bool CheckIfDatabaseHasContent(TOverview overview);

        /// <summary>
        /// Compare method to check if a overview has related content,
        /// </summary>
        /// <param name="overview"> to compare with related content for that overview.</param>
        /// <returns>True if an entity exists on web api, otherwise false.</returns>
        protected abstract Task<bool> GetContentByOverviewFromApiAsync(TOverview overview);

        /// <summary>
        /// Checks for each overview whether its content is available from the source (web api or database) and adds the ids of cached content.
        /// </summary>
        /// <param name="overviews">To cache entities by given ids.</param>
        /// <param name="cancellationToken">Stops the run before the next id is added.</param>
        private async Task GetContentByOverviewsAsync(IReadOnlyList<TOverview> overviews, bool fromApi, CancellationToken cancellationToken)
        {
            // CachingCompleted is raised in the finally block, so it fires after success,
            // cancellation or a logged error, and subscribers are not left waiting.
            try
            {
                // Ids are added in overview order; when an error stops the loop, the ids cached so
                // far stay in the list and the event still fires.
                foreach (TOverview overview in overviews)
                {
                    bool isCached;

                    if (fromApi)
                    {
                        isCached = await GetContentByOverviewFromApiAsync(overview);
                    }
                    else
                    {
                        isCached = CheckIfDatabaseHasContent(overview);
                    }

                    cancellationToken.ThrowIfCancellationRequested();

                    if (isCached)
                    {
                        // CachedIds is an ObservableCollection that is changed from a background
                        // thread when StartCaching is used; subscribers get change notices on that
                        // thread.
                        CachedIds.Add(overview.EvlaTecId);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Silent exception catch.
            }
            catch (Exception ex)
            {
                m_EventLogger.Error(ex, nameof(CachableBLL<TOverview, T>));
            }
            finally
            {
                CachingCompleted?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Cancels the caching process and waits for it to finish.
        /// </summary>
        public void Dispose()
        {
            // Cancels first and then blocks until the running task ends, which it does once the
            // overview it is working on is done.
            m_CancellationTokenOfCachingTask?.Cancel();
            m_ContentCachingTask?.Wait();
        }
    }
}
