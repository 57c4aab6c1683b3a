/*
 * Runs one shared polling loop for live measurements and turns their latest values into display
 * numbers. createNewCycle keeps a single static instance. Its run fetches the URL plus "&since="
 * and GlobalState's lastDataTS, deserializes a JsonResponseMeasurements and hands it to every
 * registered callback. It then waits sleepTime less the request time and runs again through the
 * synchronization context current when the reply arrived. A static token counter ends loops: each
 * run compares its token with currentTokenId, which the constructor, pause, resume and
 * invalidateLiveCycle raise. UpdateLiveReading and UpdateLiveGasReading divide each series' last
 * value by 1000 and pass the results to a callback.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using com.synonix.shared;
using Newtonsoft.Json;

namespace com.synonix.shared
{
    public class LiveCycleLoop
    {
        /// <summary>
        /// Static, so run always fetches the URL of the newest cycle, not that of the instance that
        /// started the chain.
        /// </summary>
        private static string currentURL;
        private static LiveCycleLoop currentLiveCycle;
		/// <summary>
		/// Generation number; a run chain stays alive only while its token equals this value.
		/// </summary>
		private static long currentTokenId;
        public IList<Action<JsonResponseMeasurements>> callbacks = new List<Action<JsonResponseMeasurements>>();
        private GlobalState appState = GlobalState.GetInstance();

        /// <summary>
        /// Private, so only createNewCycle builds cycles. Raising the token before run ends any
        /// chain of the previous instance and starts the new chain at once.
        /// </summary>
        private LiveCycleLoop(string url)
        {
           	currentURL = url;
			
			currentTokenId ++;
            run(currentTokenId);
            
        }

        /// <summary>
        /// Returns the existing cycle when the URL matches and one exists, and builds a new one
        /// otherwise; url must not be null, since url.Equals is called on it. In both cases the
        /// callback list is emptied, so callers must register after this call. A paused cycle comes
        /// back still paused, because reusing it does not restart run.
        /// </summary>
        public static LiveCycleLoop createNewCycle(string url)
        {
            if (!url.Equals(currentURL) || currentLiveCycle == null)
                currentLiveCycle = new LiveCycleLoop(url);
            currentLiveCycle.invalidateCallbacks();
            return currentLiveCycle;
        }

        /// <summary>
        /// Null before the first cycle and after invalidateLiveCycle.
        /// </summary>
        public static LiveCycleLoop getCurrentCycle()
        {
            return currentLiveCycle;
        }

        public void invalidateCallbacks()
        {
            lock (callbacks)
            {
            callbacks.Clear();
			}
        }

        /// <summary>
        /// Removes by position. An index at or past Count is ignored and a negative one throws
        /// ArgumentOutOfRangeException. Removal shifts later callbacks down by one, so indexes held
        /// for them no longer match.
        /// </summary>
        public void invalidateCallBack(int index)
        {
            lock (callbacks)
            {
                if (callbacks.Count > index)
                {
                    callbacks.RemoveAt(index);
                }
            }
        }

        /// <summary>
        /// Stops the loop, drops the callbacks and clears the instance, so the next createNewCycle
        /// builds a fresh cycle even for the same URL.
        /// </summary>
        public void invalidateLiveCycle()
        {
			currentTokenId ++;
            invalidateCallbacks();
            currentLiveCycle = null;
        }

        /// <summary>
        /// These are the only stop checks: no selected container or a stale token ends the chain
        /// until resume or a new cycle. Example: with sleepTime 5000, a reply after 1200 ms gives a
        /// 3800 ms wait, and a reply after 6000 ms gives -1000, which means no delay.
        /// </summary>
        private async void run(long tokenId)
        {
            if (appState.GetSelectedContainer() == null || tokenId != currentTokenId)
                return;

            DateTime requestTime = DateTime.Now;
			await FetchData.GetAsync(currentURL + "&since=" + appState.lastDataTS, delegate(string responseData) {
                DateTime responseTime = DateTime.Now;
                try
                {
                    // A bad response or a throwing callback is only printed. The next wait is
                    // scheduled after the catch, so polling goes on.
                    invokeCallBacks (JsonConvert.DeserializeObject<JsonResponseMeasurements>(responseData));
                } 
                catch (Exception e)
                {
				    System.Console.WriteLine(e);
                }

                    // FromCurrentSynchronizationContext throws InvalidOperationException if the
                    // thread running this delegate has no synchronization context, so FetchData
                    // must call back on such a thread. The token is checked only when run starts,
                    // so a pause during the wait lets the wait finish before the chain stops.
                    wait((int)(appState.sleepTime - (responseTime - requestTime).TotalMilliseconds)).ContinueWith(delegate(Task t)
                        {
                            run(tokenId);
                        }, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
                    
                }
            );
        }

        public Task wait(int millisec)
        {
            // Sleeps on a thread-pool thread, blocking it for the whole delay. A late response gives
            // a negative delay, which is no wait (-1 would be an endless sleep).
            return Task.Factory.StartNew(() =>
                    {
                        System.Threading.Thread.Sleep(Math.Max(0, millisec));
                    });
        }

        /// <summary>
        /// Keeps the instance and its callbacks. A fetch already under way still delivers once, and
        /// the run that follows it sees the stale token and stops.
        /// </summary>
        public void pause()
        {
			currentTokenId ++;
            
        }

        /// <summary>
        /// Starts a fresh chain at once. If the loop is already running, the old chain ends at its
        /// next run, but its fetch in flight can still fire the callbacks once more.
        /// </summary>
        public void resume()
        {
            currentTokenId ++;
            run(currentTokenId);
        }

        public void registerCallBack(Action<JsonResponseMeasurements> callback)
        {
            lock (callbacks)
            {
                callbacks.Add (callback);
            }
        }

        /// <summary>
        /// Runs in registration order, on whichever thread FetchData uses for its reply. Callbacks
        /// must not add or remove callbacks: the lock is re-entrant on the same thread, so the
        /// change would reach the list during the foreach, and List throws
        /// InvalidOperationException, which run only prints.
        /// </summary>
        public void invokeCallBacks(JsonResponseMeasurements data)
        {
            lock (callbacks)
            {
                foreach (Action<JsonResponseMeasurements> callback in callbacks)
                {
			 	    callback (data);
		        }
			}
        }

        /// <summary>
        /// Each value is the last point's y divided by 1000 and rounded to even, so 3500 gives 4
        /// and 2500 gives 2. What the four int slots of the callback mean depends on the branch
        /// taken. Any error, such as an empty series, too few series or a null solution, is printed
        /// and the callback is skipped.
        /// </summary>
        public void UpdateLiveReading (IList<ConsumptionSeries> consumptionSeries, Container selectedContainer, Action<int?, int?, int?, int?, double?, string[]> callback)
        {
            string[] colorPerPhase = new string[3];
            int? consumptionEgrid = null;
            int? consumptionGrid = null;
            int? consumptionGridPhase2 = null;
            int? consumptionGridPhase3 = null;
            int? production = null;
            double? cost = null;
            
            string solution = selectedContainer.solution;
            Tariff tariff = selectedContainer.tariff;
            try
        {
            // In single-phase mode a loadProfileType of "RLM" wins over any solution value;
            // otherwise the solution picks the branch, and an unknown solution passes all nulls.
            // colorPerPhase stays three nulls in this mode.
            if (!appState.showThreePhase)
            {
                
                // Example: series readings 1200 and -3000 give 1 and -3; |-3| is larger than 1, so
                // egrid becomes 3. For BIDIRECTIONAL it then takes the signed -3, and .Value
                // throws, caught below, when only one series exists. Only egrid reaches the
                // callback.
                if (selectedContainer.loadProfileType.Equals("RLM"))
                {
                        consumptionEgrid = (int)Math.Round((consumptionSeries[0].valuesDecompressed[consumptionSeries[0].valuesDecompressed.Count - 1].y) / Math.Pow(10, 3));
                        
                        if (consumptionSeries.Count > 1) {
                            consumptionGridPhase2 = (int)Math.Round((consumptionSeries[1].valuesDecompressed[consumptionSeries[1].valuesDecompressed.Count - 1].y) / Math.Pow(10, 3));
                        }
                        
                        if(consumptionGridPhase2 != null && Math.Abs((int)consumptionGridPhase2) > consumptionEgrid){
                           consumptionEgrid = Math.Abs((int)consumptionGridPhase2);
                        }
                        
                        if (solution.Equals("BIDIRECTIONAL"))
                        {
                            consumptionEgrid = consumptionGridPhase2.Value;
                        }
                        consumptionGrid = null;
                        production = null;
                        consumptionGridPhase2 = null;
                       
                }
                    else if (solution.Equals("STANDARD"))
                    {
                        consumptionEgrid = (int)Math.Round((consumptionSeries[0].valuesDecompressed[consumptionSeries[0].valuesDecompressed.Count - 1].y) / Math.Pow(10, 3));
                        consumptionGrid = null;
					    production = null;
					    consumptionGridPhase2 = null;
                    }
                    else if (solution.Equals("MICROGRID_CONSUMER"))
                    {
                        consumptionEgrid = (int)Math.Round((consumptionSeries[0].valuesDecompressed[consumptionSeries[0].valuesDecompressed.Count - 1].y) / Math.Pow(10, 3)) ;
                        consumptionGrid = null;
	                    
	                    // Last series over first: 3.0 against a total of 4 gives 75, capped at
	                    // 100, and production gets the remaining 25. A total of 0 gives 100 while
	                    // the last series reads above 0, else 0.
	                    double currentConsumption = (consumptionSeries[consumptionSeries.Count - 1].valuesDecompressed[consumptionSeries[consumptionSeries.Count - 1].valuesDecompressed.Count - 1].y)/Math.Pow(10,3);
					    double costFromProduction = consumptionSeries[consumptionSeries.Count - 1].producersCostPerKWh[consumptionSeries[consumptionSeries.Count - 1].valuesDecompressed.Count - 1];
                        
                        int percentageOwnProduction = consumptionEgrid == 0 ? (currentConsumption > 0 ? 100 : 0) : (int)Math.Round((currentConsumption / (float)consumptionEgrid * 100));
                        percentageOwnProduction = percentageOwnProduction > 100 ? 100 : percentageOwnProduction;
                        production = 100 - percentageOwnProduction;
                        
                        // Example: production 25 and pricePerKWh 0.30 give 0.075; adding a
                        // costFromProduction of 0.20 gives a cost of 27.5. Without a tariff, cost
                        // stays null.
                        if (tariff != null)
                        {
                            double? costFromTariff = production*tariff.pricePerKWh/100;

                            cost = (costFromProduction + costFromTariff).Value*100;
                        }
                        
                        consumptionGridPhase2 = null;
                        consumptionGrid = percentageOwnProduction;
                    }
                    else if (solution.Equals("PRODUCTION_CONSUMPTION"))
                    {
                        // Needs three series. Example: readings 5, 3 and 1 give production 4, a
                        // phase 2 value of 2, grid 3 and egrid 5; the third reading is used only
                        // for the two differences.
                        consumptionEgrid = (int)Math.Round((consumptionSeries[0].valuesDecompressed[consumptionSeries[0].valuesDecompressed.Count - 1].y)/Math.Pow(10, 3));
                        consumptionGrid = (int)Math.Round((consumptionSeries[1].valuesDecompressed[consumptionSeries[1].valuesDecompressed.Count - 1].y)/Math.Pow(10, 3));
                        consumptionGridPhase3 = (int)Math.Round((consumptionSeries[2].valuesDecompressed[consumptionSeries[2].valuesDecompressed.Count - 1].y)/Math.Pow(10, 3));
					    
	                    production = consumptionEgrid-consumptionGridPhase3;
	                    consumptionGridPhase2 = consumptionGrid-consumptionGridPhase3;
	                    
                    }
                    else if (solution.Equals("BIDIRECTIONAL") || solution.Equals("TWO_TARIFF"))
                    {
                        // The phase 2 value is made positive. For TWO_TARIFF only egrid survives:
                        // it takes production when that is above 0 and the phase 2 value
                        // otherwise, so readings 0 and -2 give 2.
                        production = (int)Math.Round((consumptionSeries[0].valuesDecompressed[consumptionSeries[0].valuesDecompressed.Count - 1].y)/Math.Pow(10, 3));
                        consumptionGridPhase2 = (int)Math.Round((consumptionSeries[1].valuesDecompressed[consumptionSeries[1].valuesDecompressed.Count - 1].y)/Math.Pow(10, 3));
                        consumptionGrid = null;
                        consumptionEgrid = null;
                        
                        consumptionGridPhase2 = Math.Abs((int)consumptionGridPhase2);
                        if (solution.Equals("TWO_TARIFF"))
					    {
						    consumptionEgrid = production > 0 ? production : consumptionGridPhase2;
						    production = null;
						    consumptionGridPhase2 = null;
					    }
                    }
                    else if (solution.Equals("PRODUCTION"))
                    {
                        // Only the phase 2 slot carries the reading, and production is fixed at 0.
                        consumptionGridPhase2 = (int)Math.Round((consumptionSeries[0].valuesDecompressed[consumptionSeries[0].valuesDecompressed.Count - 1].y)/Math.Pow(10, 3));
                        consumptionEgrid = null;
                        production = 0;
                        consumptionGrid = null;
                    }

                    callback(consumptionGrid, production, consumptionGridPhase2, consumptionEgrid, cost, colorPerPhase);
                }
            else
            {
						int consumptionPhase1 = 0;
						int consumptionPhase2 = 0;
						int consumptionPhase3 = 0;
						
						// Phases are found by seriesType, not by position. A missing phase stays 0
						// with a null color, a repeated type keeps the last match, and cost stays
						// null in this path.
						foreach(ConsumptionSeries currentSeries in consumptionSeries) {
							
							if (currentSeries.seriesType.Equals("CONSUMPTION_PHASE1")){

								consumptionPhase1 = (int)Math.Round((currentSeries.valuesDecompressed[currentSeries.valuesDecompressed.Count - 1].y)/Math.Pow(10, 3));
								colorPerPhase[0] = currentSeries.GetSeriesColor();
							}else if (currentSeries.seriesType.Equals("CONSUMPTION_PHASE2")){

								consumptionPhase2 = (int)Math.Round((currentSeries.valuesDecompressed[currentSeries.valuesDecompressed.Count - 1].y)/Math.Pow(10, 3));
 								colorPerPhase[1] = currentSeries.GetSeriesColor();
							}else if (currentSeries.seriesType.Equals("CONSUMPTION_PHASE3")){

								consumptionPhase3 = (int)Math.Round((currentSeries.valuesDecompressed[currentSeries.valuesDecompressed.Count - 1].y)/Math.Pow(10, 3));
								colorPerPhase[2] = currentSeries.GetSeriesColor();
							}
						}
						int consumptionTotal = consumptionPhase1 + consumptionPhase2 + consumptionPhase3;
						
                        callback(consumptionPhase1, consumptionPhase2, consumptionPhase3, consumptionTotal, cost, colorPerPhase);
            }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }

        }

        /// <summary>
        /// Acts only for GAS containers. VOLUME_FLOW series are skipped in three-phase mode and
        /// POWER series otherwise, and each remaining series fires the callback, so it may fire
        /// several times or not at all. Values are y/1000 to one decimal, so 1234 gives 1.2.
        /// Nothing is caught here, so a null selected container or an empty series throws to the
        /// caller.
        /// </summary>
        public void UpdateLiveGasReading(IList<ConsumptionSeries> consumptionSeries, Action<double?> callback)
        {
            if (appState.GetSelectedContainer ().measurementType.Equals ("GAS")) {
                foreach (ConsumptionSeries series in consumptionSeries) {
                    if (appState.showThreePhase && series.type.Equals ("VOLUME_FLOW")) {
                            continue;
                    }
                    if (!appState.showThreePhase && series.type.Equals ("POWER")) {
                        continue;
                    }
                    callback(Math.Round((series.valuesDecompressed[series.valuesDecompressed.Count - 1].y)/Math.Pow(10, 3),1));
                }
            }

        }
    }
}
