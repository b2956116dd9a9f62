using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using DecodersHandler;
using MelleVel.Drawers.Resources;

namespace MelleVel.Drawers.Mp500
{
    /// <summary>
    /// A singlton class containing the event points data for drawing.
    /// </summary>
    public sealed class EventModel
    {
        /// <summary>
        /// Number of newest points held back from both passes while decoding runs.
        /// </summary>
        private const int _LodCacheTail = 100; // max disjoint points at tail (COffsetFile uses fixed size)
        private static EventModel _instance;

        /// <summary>
        /// Events points data.
        /// </summary>
        private Dictionary<string, List<CPoint>> _model;

        /// <summary>
        /// Signals names.
        /// </summary>
        private Dictionary<EDrawEventValue, string> _signalNames;

        /// <summary>
        /// Signal colors.
        /// </summary>
        private Dictionary<EDrawEventValue, Color> _chartColors;

        /// <summary>
        /// Events (signals) drowing by this class.
        /// </summary>
        private CEventDrawingSelector _eventDrawingSelector;

        /// <summary>
        /// Deleted (drawn) points count.
        /// </summary>
        private Dictionary<string, int> _deletedPointsCount;

        /// <summary>
        /// Cach level count.
        /// </summary>
        private Dictionary<string, int> _cachePointsCount;

        /// <summary>
        /// LOD level count.
        /// </summary>
        private Dictionary<string, int> _lodPointsCount;

        /// <summary>
        /// Stats key count.
        /// </summary>
        private Dictionary<string, SignalKeyStats> _signalStats;

        /// <summary>
        /// Cache load mode flag.
        /// </summary>
        private static bool _isCacheLoadMode;

        /// <summary>
        /// Gets single instance.
        /// </summary>
        private static EventModel Instance
        {
            // Lazy creation with no lock, so two threads calling this first at the same time could
            // each build an instance.
            get { return _instance ?? (_instance = new EventModel()); }
       }

        /// <summary>
        /// Gets Model.
        /// </summary>
        private static Dictionary<string, List<CPoint>> Model
        {
            get { return Instance._model;}
        }

        /// <summary>
        /// Gets \ sets signal names.
        /// </summary>
        public static Dictionary<EDrawEventValue, string> SignalNames
        {
            get { return Instance._signalNames; }
            set { Instance._signalNames = value; }
       }

        /// <summary>
        /// Gets \ sets signal colors.
        /// </summary>
        public static Dictionary<EDrawEventValue, Color> ChartColors
        {
            get { return Instance._chartColors; }
            set { Instance._chartColors = value; }
        }

        /// <summary>
        /// Gets events (signals) drowing by this class.
        /// </summary>
        public static CEventDrawingSelector EventDrawingSelector
        {
            get { return Instance._eventDrawingSelector; }
            set { Instance._eventDrawingSelector = value; }
        }

        /// <summary>
        /// Decoding done flag
        /// </summary>
        public static bool IsDecodingEnded { get; set; }


        public static bool DateUnitIsNs { get; set; }

        #region CTOR

        /// <summary>
        /// Default private constructor Init model!
        /// </summary>
        private EventModel( )
        {
            InitModel( );
        }

        #endregion

        #region Init model functions

        /// <summary>
        /// Init all class members (private function)
        /// </summary>
        void InitModel()
        {
            _model = new Dictionary<string, List<CPoint>>();

            // Init the signal colors
            _chartColors = DrawerResources.GetSignalColors();

            // Init the signal names
            _signalNames = DrawerResources.GetSignalNames();

            // Init the deleted points count
            _deletedPointsCount = new Dictionary<string, int>();

            // init point counters
            _lodPointsCount = new Dictionary<string, int>();
            _cachePointsCount = new Dictionary<string, int>();

            // Init Events drawing selector
            _eventDrawingSelector = new CEventDrawingSelector(_chartColors, _signalNames);
            // Replaces the dictionary made a few lines above, so the deleted counters also start
            // empty.
            _deletedPointsCount = new Dictionary<string, int>();
            _signalStats = new Dictionary<string, SignalKeyStats>();

            IsDecodingEnded = false;
            // InitModelData sets this flag again right after this call, so the value given there
            // wins.
            _isCacheLoadMode = false;

        }

        /// <summary>
        /// Set 'cache mode' - to disable LOD filter when lossing its sense.
        /// </summary>
        /// <param name="isCacheLoad">true to indicate cache mode (more acurate but slow)</param>
        public static void SetCacheMode(bool isCacheLoad)
        {
            _isCacheLoadMode = isCacheLoad;
        }

        /// <summary>
        /// Init model public function
        /// </summary>
        /// <param name="isCacheMode">Load from cache flag.</param>
        public static void InitModelData(bool isCacheMode = false)
        {
            // Throws away all points, counters and stats, and reloads colors, names and the
            // drawing selector from DrawerResources.
            Instance.InitModel();
            _isCacheLoadMode = isCacheMode;
        }

        #endregion

        #region Add, Remove point to \ from model

        /// <summary>
        /// Add an event point to the state machine model (if it does not exist already).
        /// </summary>
        /// <param name="key">Point key.</param>
        /// <param name="point">The event point</param>
        public static void AddEventToModel(string key, CPoint point)
        {
            Instance.AddPointToModel(key, point);
        }

        /// <summary>
        /// Add an event point at a given time to the state machine model, adding also an inital point at a given time with 
        /// different value (before the position of calling this function) to produce a horizontal line upon drawing.
        /// </summary>
        /// <param name="key">Point key.</param>
        /// <param name="point">The event point to be added.</param>
        /// <param name="initialDate">The initial date to add the initial state point.</param>
        /// <param name="initialState">The initial state in time 'initialDate'.</param>
        public static void AddEventToModel(string key, CPoint point, double initialDate, double initialState)
        {
            Instance.AddPointToModel(key, point, initialDate, initialState);
        }

        #endregion

        #region Add, Remove point to \ from model (private)

        /// <summary>
        /// add point to model (starts a new signal list if needed)
        /// </summary>
        /// <param name="key">signal key</param>
        /// <param name="point">point ot add</param>
        private void AddPointToModel(string key, CPoint point)
        {
            List<CPoint> points;
            if (!Model.TryGetValue(key, out points))
            {
                InitKey(key);
                points = Model[key];
            }
            // The passes read the list under its lock on the drawing thread.
            lock (points)
            {
                points.Add(point);
            }
        }

        /// <summary>
        /// setups a new key in model
        /// </summary>
        /// <param name="key"></param>
        private void InitKey(string key)
        {
            List<CPoint> points;
            points = new List<CPoint>();
            // Each map gets an entry only when missing, so calling this for a known key never
            // resets its counters or stats.
            if ( !_model.ContainsKey( key ) )
            {
                _model.Add( key, points );
            }
            if ( !_deletedPointsCount.ContainsKey( key ) )
            {
                _deletedPointsCount.Add( key, 0 );
            }
            if ( !_lodPointsCount.ContainsKey( key ) )
            {
                _lodPointsCount.Add( key, 0 );
            }
            if ( !_cachePointsCount.ContainsKey( key ) )
            {
                _cachePointsCount.Add( key, 0 );
            }
            if ( !_signalStats.ContainsKey( key ) )
            {
                _signalStats.Add( key, new SignalKeyStats() );
            }
        }

        /// <summary>
        /// Add an event point at a given time to the state machine model, 
        /// and adding also an inital point at a given time with different value, 
        /// to produce a horizontal line upon drawing.
        /// </summary>
        /// <param name="key">point key</param>
        /// <param name="point">the event point</param>
        /// <param name="initialDate">The initial date to add the initial state point.</param>
        /// <param name="initialState">The initial state in time initialDate.</param>
        private void AddPointToModel( string key, CPoint point, double initialDate, double initialState )
        {
            // The initial state point is added only for a new key. For a known key, initialDate
            // and initialState are ignored.
            if ( !Model.ContainsKey( key ) )
            {
                InitKey( key );

                // Add the init state point
                AddPointToModel( key, new CPoint( initialDate, initialState ) );
            }

            AddPointToModel( key, point );
        }

        /// <summary>
        /// Removes all points from the model's list (deleted allready drawn events), use this function only in the draw function (model related)
        /// </summary>
        public static void RemovePointsFromModel()
        {
            // RemovePointsFromModel(key) only changes the lists and counters, never the Model
            // keys, so going over Model.Keys here does not change the key collection.
            foreach ( var pointKey in Model.Keys )
            {
                RemovePointsFromModel( pointKey );
            }
        }
		
		/// <summary>
        /// Remove drawn points from given List (carefull with Thread Safety).
        /// </summary>
        /// <param name="key"></param>
        private static void RemovePointsFromModel( string key )
        {
            // if no such key: nothing to do!
            if (!Model.ContainsKey(key) || Model[key] == null)
            {
                return;
            }

            // prepare lock object
            lock (Model[key])
            {
                // get deleted (already drawn) point serial - no need to look back further
                int serialDeleted = CountPointsDeleted(key);
                int serialLod = CountPointsLod(key);

                // last Cache point (in model list) drawn
                var serialCache = CountPointsCache( key );

                // delete only what both cache and lod already used
                var minSerial = Math.Min( serialCache, serialLod );

                // don't count already deleted items
                var toDelete = minSerial - serialDeleted;

                // no need to check version flag for '_deletedPointsCount' as it will never decrease
                if ( toDelete > 0 )
                {
                    // delete drawn portion and adjust counter (clean memory!)
                    Model[key].RemoveRange( 0, toDelete );

                    CountDeleted_Increse( key, toDelete );
                }
            }
        }

        /// <summary>
        /// Absolute number of points handed out by GetPoints_Cache for the key; 0 when the key has
        /// no entry.
        /// </summary>
        private static int CountPointsCache( string key )
        {
            int nCachedApx = 0;
            if ( Instance._cachePointsCount != null && Instance._cachePointsCount.ContainsKey( key ) )
            {
                nCachedApx = Instance._cachePointsCount[key];
            }

            return nCachedApx;
        }

        /// <summary>
        /// Absolute number of points removed from the head of the key's list; 0 when the key has no
        /// entry.
        /// </summary>
        private static int CountPointsDeleted(string key)
        {
            int nDeleted = 0;

            if (Instance._deletedPointsCount != null && Instance._deletedPointsCount.ContainsKey(key))
            {
                nDeleted = Instance._deletedPointsCount[key];
            }

            return nDeleted;
        }

        /// <summary>
        /// Absolute number of points handed out by GetPoints_Lod for the key; 0 when the key has no
        /// entry.
        /// </summary>
        private static int CountPointsLod(string key)
        {
            int nLoded = 0;

            if (Instance._lodPointsCount != null && Instance._lodPointsCount.ContainsKey(key))
            {
                nLoded = Instance._lodPointsCount[key];
            }

            return nLoded;
        }

        private static void CountDeleted_Increse(string key, int nDeleted)
        {
            if (!Instance._deletedPointsCount.ContainsKey(key))
            {
                Instance._deletedPointsCount.Add(key, nDeleted);
            }
            else
            {
                Instance._deletedPointsCount[key] += nDeleted;
            }
        }

        /// <summary>
        /// Add a event single point
        /// </summary>
        /// <param name="key">point key</param>
        /// <param name="pt">point</param>
        public static void AddPoint(string key, CPoint pt)
        {
            if (!Model.ContainsKey(key))
            {
                // Unlike AddEventToModel, this does not set up counters or stats for the key. The
                // count lookups then give 0, and UpdateKeyStats adds stats later when needed.
                Model.Add(key,new List<CPoint>());
            }

            lock (Model[key])
            {
                Model[key].Add(pt);
            }
        }

        /// <summary>
        /// Add range of points to model
        /// </summary>
        /// <param name="key">point key</param>
        /// <param name="pts">points list</param>
        public static void AddPointList(string key, IEnumerable<CPoint> pts)
        {
            if (Model.ContainsKey(key))
            {
                lock (Model[key])
                {
                    Model[key].AddRange(pts);
                }
            }
            else
            {
                // Assigning here replaces the list; AddRange above appends to it. Neither path
                // sets up the counters.
                Model[key] = new List<CPoint>(pts);
            }
        }

        /// <summary>
        /// Counts the points of key in model.
        /// </summary>
        /// <param name="key">key</param>
        /// <returns>how many points are mapped for a given key</returns>
        public static int CountPoints(string key)
        {
            int count = 0;
            if (Model.ContainsKey( key ) && Model[key] != null)
            {
                count = Model[key].Count;
            }
            return count;
        }

        /// <summary>
        /// Gets point by key and index.
        /// Assumption: The point is found so no out of range exception is thrown!
        /// </summary>
        /// <param name="key">key</param>
        /// <param name="index">index of point in key list</param>
        /// <returns>the point</returns>
        public static CPoint GetPoint(string key, int index)
        {
            return Model[key][index];
        }

        /// <summary>
        /// Adds an empty points list for a given key.
        /// </summary>
        /// <param name="key">key</param>
        public static void AddKey(string key)
        {
            if (!Model.ContainsKey(key))
            {
                Model.Add(key, new List<CPoint>());
            }
        }

        /// <summary>
        /// init model with points given in the input
        /// </summary>
        /// <param name="dataPoints">data points to be inclueded in the model</param>
        public static void InitData(Dictionary<string, List<CPoint>> dataPoints)
        {
            // Init drawing models
            foreach (var channelKey in dataPoints.Keys)
            {
                // Init model
                Model[channelKey] = dataPoints[channelKey];
            }
        }

        /// <summary>
        /// remove a point from a given key place
        /// </summary>
        /// <param name="key">key</param>
        /// <param name="index">index in key list</param>
        public static void RemovePoint(string key, int index)
        {
            // item not found OR internal list is null OR list size is too small
            if (!Model.ContainsKey(key) || Model[key] == null || Model[key].Count <= index)
            {
                return;
            }

            // prepare lock object
            lock (Model[key])
            {
                // Removing from the middle shifts the later points down. The serial counters are
                // not changed, so their positions no longer match the list.
                Model[key].RemoveAt(index);
            }
        }

        /// <summary>
        /// Checkes if the model contains points for a given key
        /// </summary>
        /// <param name="key">key</param>
        /// <returns>true if contains key, false otherwise</returns>
        public static bool ContainsPointsKey(string key)
        {
            return Model.ContainsKey(key);
        }

        /// <summary>
        /// clears all data
        /// </summary>
        public static void ClearData()
        {
            // Model goes through Instance, which creates the model when needed, so this check
            // never finds null. The counters and stats go with the points, so new points for a
            // known key start again from serial 0.
            if (Model == null)
            {
                return;
            }

            // Loop on all model members and clear it
            foreach (var kvp in Model.Where( kvp => kvp.Value != null ))
            {
                kvp.Value.Clear();
            }

            Model.Clear();
            Instance._deletedPointsCount.Clear();
            Instance._lodPointsCount.Clear();
            Instance._cachePointsCount.Clear();
            Instance._signalStats.Clear();
        }

        /// <summary>
        /// count number of keys in model
        /// </summary>
        /// <returns>keys amount</returns>
        public static int KeysCount()
        {
            return Model.Count;
        }

        /// <summary>
        /// returns list of key names in model
        /// </summary>
        /// <returns>all key names in model</returns>
        public static List<string> PointKeys()
        {
            return Model.Keys.ToList();
        }

        #endregion

        /// <summary>
        /// Take last points in given key:
        /// ENV  Points without LOD : (COffsetFile.POINT_GROUP_SIZE * 4) + (COffsetFile.MAX_BUFF_SIZE_WITHOUT_HDR << 1)
        /// or 
        /// 'Cache mode' points up to last decoded point
        /// </summary>
        /// <param name="key">event key</param>
        /// <returns>points to build LOD and display (not in _deleted_ count)</returns>
        public static List<CPoint> GetPoints_Cache(string key)
        {
            // nothing to do
            if (!Model.ContainsKey(key) || Model[key] == null)
            {
                return new List<CPoint>();
            }

            // create a copy, the original may be changed (big) meanwhile.
            lock (Model[key])
            {
                var nPtsTotal = Model[key].Count;

                // compute point till last decode cache - _LodCacheTail
                var nPtsDrawn_Cache = (IsDecodingEnded) ? 0 : _LodCacheTail;
                var nPtsDrawn_TotalCache = nPtsTotal - nPtsDrawn_Cache;
                if ( 0 >= nPtsDrawn_TotalCache ) {
                    return new List<CPoint>(0);
                }

                // get already drawn
               int nDeleted = CountPointsDeleted(key);

                // get how many points were cached
                int nCached = CountPointsCache(key);
                
                // compute number of current cache points
                int firstPointToCache = nCached;

                // adjust deleted
                int firstInNewCachePointsList = firstPointToCache - nDeleted;

                // compute how many in new cache list
                int nToCache = nPtsDrawn_TotalCache  - firstInNewCachePointsList;
                if ( 0 >= nToCache ) {
                    return new List<CPoint>(0);
                }

                // The list has already lost its first nDeleted points, so absolute serial nCached
                // sits at index nCached - nDeleted. Example: 500 cached, 300 deleted, 1000 in
                // list, decoding running: GetRange(200, 700) returns list positions 200 to 899.
                var ptsToCache = Model[key].GetRange(firstInNewCachePointsList, nToCache);


                // Count actual new cache points
                CountCache_Increase(key, nToCache);

                // Stats are updated only from points handed to the cache pass. Points read by the
                // LOD pass alone never reach the stats.
                foreach (var cPoint in ptsToCache)
                {
                    UpdateKeyStats(key, cPoint);
                }

                // ======================================================================================
                // FREE  RESOURCES -> delete drawn from memory
                // ======================================================================================

                // load already cached (int array for fast computation)
                nCached = CountPointsCache(key);

                // get draw search end
                int nLodCached = CountPointsLod(key);
                // Points leave memory only after both the cache pass and the LOD pass have taken
                // them. The smaller of the two serials is the last point both have used.
                var nToFree = Math.Min(nLodCached, nCached);

                // free memory
                if (0 < nToFree - nDeleted)
                {
                    DeletePoints(key, nToFree - nDeleted);
                }

                return ptsToCache;
            }
        }

        private static void DeletePoints(string key, int countToDelete)
        {
            // Keeps RemoveRange within the list. A request larger than the list is dropped whole,
            // not cut down, and the deleted counter then stays unchanged.
            if ( countToDelete <= 0 || countToDelete > Model[key].Count )
            {
                return;
            }

            // Only the head of the list is ever removed. This keeps the relation "list index =
            // serial - deleted count" true for the counters.
            Model[key].RemoveRange(0, countToDelete);
            CountDeleted_Increse(key, countToDelete);
        }

        /// <summary>
        /// Free LOD buffer from memory:
        /// Count half of half the buffer size: 1536 B
        /// 
        /// If Calculation was done on already deleted points, get out. (do not substract twice!)
        /// 
        /// </summary>
        /// <param name="key">event key</param>
        /// <returns>points to be visible.</returns>
        public static List<CPoint> GetPoints_Lod(string key)
        {
            if (!Model.ContainsKey(key) || Model[key] == null)
            {
                return new List<CPoint>();
            }

            // create a copy, the original may be changed (big) meanwhile.
            lock (Model[key])
            {
                var nPtsTotal = Model[key].Count;

                // compute point till last decode cache - _LodCacheTail
                int nPtsDrawn_Cache;
                // Unlike the cache pass, cache-load mode also drops the tail hold-back here, so
                // LOD reaches the last point even while decoding runs.
                if (IsDecodingEnded || _isCacheLoadMode)
                {
                    nPtsDrawn_Cache = 0;
                }
                else
                {
                    nPtsDrawn_Cache = _LodCacheTail;
                }

                int nPtsDrawn_TotalCache = nPtsTotal - nPtsDrawn_Cache;
                if (0 >= nPtsDrawn_TotalCache)
                {
                    return new List<CPoint>(0);
                }

                // get already drawn
                int nDeleted = CountPointsDeleted(key);

                // get how many currently was drawn
                int nLod = CountPointsLod(key);
                
                // how many points excluding drawn
                int nLodDiff = nLod - nDeleted;
                var nPointsToLodDiff = nPtsDrawn_TotalCache - nLodDiff;
                if (0 >= nPointsToLodDiff)
                {
                    return new List<CPoint>(0);
                }

                // Example: LOD 800, deleted 300, 1000 in list, tail 100: GetRange(500, 400)
                // returns list positions 500 to 899.
                var ptsToLod = Model[key].GetRange(nLodDiff, nPointsToLodDiff);

                // Count actual new lod points
                CountLod_Increase(key, nPointsToLodDiff);

                // ======================================================================================
                // FREE  RESOURCES -> delete drawn from memory
                // ======================================================================================

                // load already cached (int array for fast computation)
                nLod = CountPointsLod(key);
                int nCached = CountPointsCache(key);


                // get draw search end
                var nToFree = Math.Min(nLod, (_isCacheLoadMode) ? nLod : nCached);

                // free memory
                if (0 < nToFree - nDeleted)
                {
                    DeletePoints(key, nToFree - nDeleted);
                }

                return ptsToLod;
            }
        }

        /// <summary>
        /// Count LOD points per key
        /// </summary>
        /// <param name="key">signal key</param>
        /// <param name="count">number of Lod points</param>
        private static void CountLod_Increase(string key, int count)
        {
            if (!Instance._lodPointsCount.ContainsKey(key))
            {
                Instance._lodPointsCount.Add(key, count);
            }
            else
            {
                Instance._lodPointsCount[key] += count;
            }
        }

        /// <summary>
        /// Count Cashed points per key
        /// </summary>
        /// <param name="key">signal key</param>
        /// <param name="count">number of 'cache' points</param>
        private static void CountCache_Increase(string key, int count)
        {
            if (!Instance._cachePointsCount.ContainsKey(key))
            {
                Instance._cachePointsCount.Add(key, count);
            }
            else
            {
                Instance._cachePointsCount[key] += count;
            }
        }


        static void UpdateKeyStats(string key, CPoint point)
        {
            SignalKeyStats signalKeyStats;
            if (!Instance._signalStats.TryGetValue(key, out signalKeyStats))
            {
                signalKeyStats = new SignalKeyStats();
                Instance._signalStats.Add(key, signalKeyStats);
            }

            // The first point always replaces the start values, because the minimums start at
            // Double.MaxValue and the maximums at Double.MinValue.
            signalKeyStats.MaxEtu = Math.Max(signalKeyStats.MaxEtu, point.EtuValue);
            signalKeyStats.MinEtu = Math.Min(signalKeyStats.MinEtu, point.EtuValue);
            signalKeyStats.MaxX = Math.Max(signalKeyStats.MaxX, point.XValue);
            signalKeyStats.MinX = Math.Min(signalKeyStats.MinX, point.XValue);
            signalKeyStats.Count++;
        }

        public static SignalKeyStats GetSignalStats(string key)
        {
            if (Instance._signalStats.ContainsKey(key))
            {
                return Instance._signalStats[key];
            }

            // An unknown key gets a fresh object that is not stored, with Count 0 and the min and
            // max fields at their start values.
            return new SignalKeyStats();
        }



        public static int _dbgDeltaMax = 0;


    }




    public class SignalKeyStats
    {
        public SignalKeyStats()
        {
            Count = 0;
        }
        /// <summary>
        /// Start values, so the first Math.Min or Math.Max always takes the point's own value. With
        /// Count 0 these fields hold no real range.
        /// </summary>
        private double _minX = Double.MaxValue;
        private double _maxX = Double.MinValue;
        private double _minEtu = Double.MaxValue;
        private double _maxEtu = Double.MinValue;

        public double MinX
        {
            get { return _minX; }
            set { _minX = value; }
        }

        public double MaxX
        {
            get { return _maxX; }
            set { _maxX = value; }
        }

        public double MinEtu
        {
            get { return _minEtu; }
            set { _minEtu = value; }
        }

        public double MaxEtu
        {
            get { return _maxEtu; }
            set { _maxEtu = value; }
        }

        public int Count { get; set; }



    }
}
