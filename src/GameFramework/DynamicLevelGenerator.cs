/*
 * Builds a vertically scrolling level chunk by chunk: GenNext starts a coroutine that spawns
 * walls, tunnel planes, monsters, energy, coins, jumpers and the boss for the current state,
 * yielding a frame after most spawns. Every wall moves a shared cursor, currentBlockPos, up 3
 * units, and the block counters are updated as soon as GenNext returns even though spawning goes
 * on over later frames. IsNeedGenNext compares the hero's progress against the generated total to
 * say when another chunk is due. Walls, tunnel pieces, monsters and energy are filed per chunk in
 * a garbage generation, and each finished chunk frees one generation at least eight chunks old.
 * Level events are queued with a block index and handed out by SetHeroSeen once the hero passes
 * that block.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Random = UnityEngine.Random;
using UnityEngine;
using PathologicalGames;

namespace GameFramework
{
    public class DynamicLevelGenerator : MonoBehaviour
    {
        //Этот генератор имеет СТРОГО линейную логику
        public enum State
        {
			CoinBonus     = 0,
			Boss          = 1,
			StartGame     = 2,
			TutorialStart = 3,
			TutorialEmpty = 4,
			TutorialWithEnemies = 5,
			GenericLevel = 6
		}
		private enum MonsterPosition
		{
			Left = 0,
			Right = 1,
			Center = 2
		}
		/// <summary>
		/// block is the index at which SetHeroSeen delivers the event; data holds the state number
		/// for EnterState and, for EnterTunnel, the generated block count at the time it was
		/// queued.
		/// </summary>
		public class LevgenEvent
		{
			public enum EventName
			{
				EnterState,
				EnterTunnel
			}
			public int block;
			public EventName eventName;
			public int data;
		}

        /// <summary>
        /// UnityEngine.Random is global, so constructing this reseeds the same stream that the
        /// direct Random.Range calls in the generator use; seed 0 means seeding from
        /// Environment.TickCount.
        /// </summary>
        public class RandomHelper
		{
			public delegate bool SimpleFunction();
			public RandomHelper(int seed = 0)
			{
				Random.seed = (seed == 0) ? Environment.TickCount : seed;
			}

			public string FromArray(string[] arr)
			{
				int ind = Random.Range(0,arr.Length);
				return arr[ind];
			}
			
			/// <summary>
			/// Random.value lies in [0, 1], so a probability of 1 always fires and 0.45 fires on
			/// roughly 45% of rolls.
			/// </summary>
			public bool TrySpawnEvent(float probability, SimpleFunction eventFunc)
			{
				if (Random.value <= probability)
				{
					eventFunc();
					return true;
				}
				return false;
			}
			public bool TrySpawnEvent(float probability)
			{
                return Random.value <= probability;
			}
			/// <summary>
			/// Weighted pick: with [1, 3] the sum is 4, and a roll of 2.5 leaves 1.5 after the
			/// first weight and -1.5 after the second, giving index 1. If every weight is zero, val
			/// never drops below zero and -1 is returned.
			/// </summary>
			public int SpawnEvent(float[] probs)
			{
				float sum = 0;
				for (int i = 0; i < probs.Length; i++)
				{
					sum += probs[i];
				}

				float val = Random.value*sum;
				for (int i = 0; i < probs.Length; i++)
				{
					val = val-probs[i];
					if (val < 0 ) {
                        return i;
                    }
				}
                return -1;
			}
			
			public bool Coin(SimpleFunction function)
			{
				if (Random.value < 0.5f)
				{
					function();
					return true;
				}
				return false;
			}
			public bool Coin()
			{
				return Random.value < 0.5f;
			}
		}
		
		/// <summary>
		/// Indexed in the same order that the GenericLevel case fills monsterProbabilities, so
		/// index 3 is RectMonster and 5 is SpikyBig; the two orders must stay in step.
		/// </summary>
		private static string[] _monsters =
		{
			"Cannon",
			"CannonBig",
			"MovingMonster",
			"RectMonster",
			"Spiky",
			"SpikyBig"
		};
		/// <summary>
		/// CreateCoinLines and CreateEnergy choose one of these two x offsets by a coin flip.
		/// </summary>
		private static readonly Vector3[] _coinsPosOffsets =
		{
			new Vector3(9.0f, 0.0f, 0.0f), //левая сторона для рельс
			new Vector3(10.8f, 0.0f, 0.0f), // левая сторона для монстров
		};
		/// <summary>
		/// Indexed by (int)MonsterPosition, so Left, Right and Center map to x 7.48, 13.5 and 10.5;
		/// CreateJumper uses the same two rail x values.
		/// </summary>
		private static readonly Vector3[] _monstPosOffsets =
		{
			new Vector3(7.48f, 0.0f, 0.0f),	//левый рельс.
			new Vector3(13.5f, 0.0f, 0.0f),	//правый рельс.
			new Vector3(10.5f, 0.0f, 0.0f),	//центр
		};

		private State _currentState;
        /// <summary>
        /// Any assignment, even of the same value, resets the per-state counters and queues an
        /// EnterState event.
        /// </summary>
        public State CurState {
        get { 
			return _currentState;
		}
		set {
			_currentState = value;
			OnStateChanged();
		}
        }
		/// <summary>
		/// _generatedCount is the total of blocks in all chunks, _generatedCountThisState counts
		/// blocks since the last state change, and _generatedCountChunk is the size of the chunk
		/// being built.
		/// </summary>
		private int _generatedCount;
		private int _generatedCountChunk;
		private int _generatedCountThisState;
		/// <summary>
		/// Highest block index reported through SetHeroSeen; it never decreases.
		/// </summary>
		private int _heroSeenCount = 0;
		/// <summary>
		/// IsNeedGenNext asks for more once the hero is within this many blocks of the generated
		/// end: with 40 generated, a seen count of 29 is above 28 and triggers it.
		/// </summary>
		public int BlockTileGenOffset = 12;
		/// <summary>
		/// CreateRndWall moves this up 3 units per wall, and every other spawn is positioned
		/// relative to it.
		/// </summary>
		private Vector3 currentBlockPos;
		/// <summary>
		/// _prevWall is the config of the last wall actually spawned, which may be a transition
		/// tile; _prevWallPattern is the last pattern picked by GetNextWallPattern.
		/// </summary>
		private WallSet.WallConfig _prevWall;
		private WallSet.WallConfig _prevWallPattern;


        /// <summary>
        /// Static because WallSet.GetRandomDecoration reads it; it stays null until Awake runs.
        /// </summary>
        public static RandomHelper _rnd;
		private float[] monsterProbabilities = new float[6];
		private List<LevgenEvent> _events = new List<LevgenEvent>(64);

		private Transform _wallsParent;
		private Transform _monstersParent;
		private Transform _entitiesParent;

		private LevelBalance _currentBalance;
		private bool _isCoroutineRunning = false;
		/// <summary>
		/// _garbage is the number given to the next generation; CleanGarbage frees generations
		/// numbered at least eight below it.
		/// </summary>
		private int _garbage;
		private const int _generationToClear = 8;
		private GarbageGeneration _currentGarbageGeneration;
		private List<GarbageGeneration> garbageHeap = new List<GarbageGeneration> ();
		class GarbageGeneration
		{
			public int generation;
			public List<GameObject> objectsToDestroy = new List<GameObject>();
			public List<Transform> objectsToDespawn = new List<Transform>();
			public List<Transform> wallsToDespawn = new List<Transform>();
		};
		public void Awake()
		{
            _rnd = new RandomHelper(0);
            _wallsParent = transform.Find ("Walls");
			_monstersParent = transform.Find ("Monsters");
			_entitiesParent = transform.Find ("Entities");
		}

		void Update()
		{
			DespawnOldCoins ();
		}
		
		/// <summary>
		/// Despawns at most one pooled coin per frame, and only one lying more than 5 units below
		/// the laser, so a backlog is cleared over several frames.
		/// </summary>
		void DespawnOldCoins()
		{
            if (!Laser.IsActive) {
                return;
            }
			var minHeight = Laser.Instance.transform.position.y;
			var pool = PathologicalGames.PoolManager.Pools["Coins"];
			foreach (Transform coin in pool) {
			    if (coin.position.y < minHeight - 5)
			    {
			        pool.Despawn(coin);
			        break;
			    }
			}
		}

		/// <summary>
		/// Resetting _generatedCountThisState makes the next GenNext pass isFirstChunkInState as
		/// true; the event's block is the current total, so it fires once the hero passes the point
		/// where the state began.
		/// </summary>
		void OnStateChanged()
		{
			_generatedCountThisState = 0;
			_generatedCountChunk = 0;
			_events.Add(new LevgenEvent()
			{
				eventName= LevgenEvent.EventName.EnterState,
				block = _generatedCount,
				data = (int)CurState
			});
		}

		/// <summary>
		/// StartCoroutine runs GenerateLevelChunk up to its first yield, and every case sets the
		/// chunk size before yielding, so the two counter updates below already see this chunk's
		/// size.
		/// </summary>
		public void GenNext(LevelBalance levBalance)
		{
			_currentBalance = levBalance;
			_currentGarbageGeneration = new GarbageGeneration (){ generation = _garbage };
			_garbage++;
			_isCoroutineRunning = true;
			_generatedCountChunk = 0;
			StartCoroutine(GenerateLevelChunk(_generatedCountThisState == 0));
			_generatedCount += _generatedCountChunk;
			_generatedCountThisState += _generatedCountChunk;
		}
	    
	    /// <summary>
	    /// Stores the chunk size and returns it, letting each case record the size before its first
	    /// yield.
	    /// </summary>
	    int _setGeneratedCountChunk(int val)
	    {
	        _generatedCountChunk = val;
	        return val;
	    }
        
		IEnumerator GenerateLevelChunk (bool isFirstChunkInState) {
			switch (CurState) {
				case State.StartGame:
				{
                    var blocks = _setGeneratedCountChunk(7);
					for (int i = 0; i< blocks; i++)
					{
						CreateRndWall(WallSet.WallConfig.Сommon);
						yield return null;
					}
				}
					break;
				case State.TutorialStart:
				{
					var blocks = _setGeneratedCountChunk(5);
					for (int i = 0; i< blocks; i++)
					{
						CreateRndWall(WallSet.WallConfig.Сommon);
						yield return null;
					}
				}
					break;
				case State.TutorialEmpty:
				{
					var blocks = _setGeneratedCountChunk(5);
					// Planes are laid before the walls, starting 2.5 units above the cursor, so
					// six planes at 2.5 spacing span the same 15 units as five 3-unit walls.
					yield return StartCoroutine(CreateTunnelPlane(blocks+1,0));
					for (int i = 0; i< blocks; i++)
					{
						CreateRndWall(WallSet.WallConfig.Сommon);
						yield return null;
					}
				}
					break;
				case State.TutorialWithEnemies:
				{
					var blocks = _setGeneratedCountChunk(10);
					yield return StartCoroutine(CreateTutorialPattern(blocks));
				}
					break;
					
				case State.GenericLevel:
				{
					var pattern = GetNextWallPattern ();
					var blocks = _setGeneratedCountChunk(GetNumberOfBlocksForNextChunk(pattern));
					monsterProbabilities[0] = _currentBalance.pCannon;
					monsterProbabilities[1] = _currentBalance.pBigCannon;
					monsterProbabilities[2] = _currentBalance.pMovingMonster;
					monsterProbabilities[3] = _currentBalance.pRectMonster;
					monsterProbabilities[4] = _currentBalance.pSpikyMonster;
					monsterProbabilities[5] = _currentBalance.pSpikyBigMonster;
					yield return StartCoroutine(CreateRandomPattern(pattern, blocks));
				}
					break;
				case State.Boss: 
				{
					var blocks = _setGeneratedCountChunk(5);
					// On the first chunk of the Boss state about 55% of planes are left out; later
					// chunks get a solid plane.
					yield return StartCoroutine(CreateTunnelPlane(blocks+1,(isFirstChunkInState)?0.55f:0));
					for (int i = 0; i< blocks; i++)
					{
						CreateRndWall(WallSet.WallConfig.Сommon);
						yield return null;
					}
					CreateEnergy();
					
					if (isFirstChunkInState)
					{
						// Queued after the walls, when _generatedCount already includes this
						// chunk, so EnterTunnel fires ten blocks past the chunk's end.
						_events.Add(new LevgenEvent()
						            {
							block = _generatedCount+10,
							eventName = LevgenEvent.EventName.EnterTunnel,
							data = _generatedCount
						});
					}
					yield return null;
					// The boss spawns only on the first chunk, at the center offset of the cursor
					// above the five walls, and is not filed in any garbage generation.
					if (isFirstChunkInState)
					{
						CreateBoss();
						yield return null;
					}
				}
					break;
				case State.CoinBonus:
				{
					var blocks = _setGeneratedCountChunk(10);
					// The plane count equals the block count here, and about a third of the planes
					// are holes.
					yield return StartCoroutine(CreateTunnelPlane(blocks,0.33f));
					for (int i = 0; i< blocks; i++)
					{
						CreateRndWall(WallSet.WallConfig.Сommon);
						yield return null;
						// Each wall except the last is followed by a coin line at the cursor just
						// above it.
						if (i != blocks - 1)
						{
							CreateCoinLines(1);
						}
						yield return null;
					}
				}
					break;
			}
			// The generation is filed only after every spawn of the chunk; clearing the flag last
			// keeps IsNeedGenNext false until the chunk and its cleanup are done.
			garbageHeap.Add (_currentGarbageGeneration);
			yield return StartCoroutine (CleanGarbage ());
			_isCoroutineRunning = false;
		}
		
		/// <summary>
		/// next starts at 0 and drops to -1 on block 0, so the first monster can come no earlier
		/// than block 2; nextEnergy starts at 1 or 2.
		/// </summary>
		IEnumerator CreateTutorialPattern(int blockToGen)
		{
			int next = 0;
			int nextEnergy = Random.Range (1, 3);
			for (int i = 0; i < blockToGen; i++) {
				CreateRndWall (WallSet.WallConfig.Сommon);
				yield return null;
				next--;
				nextEnergy--;
				// Monsters and energy spawned in this iteration sit 20 units below the cursor; the
				// matching += 20 at the end of the loop restores it.
				currentBlockPos.y -= 20;
				if (next == 0)
				{
					var monster = CreateMonster ((MonsterPosition)Random.Range (0, 3), _rnd.Coin()?"Spiky":"SpikyBig", WallSet.WallConfig.Сommon);
					var avoidChecker = new GameObject("AvoidanceChecker");
					avoidChecker.transform.parent = monster.transform;
					avoidChecker.transform.localPosition = Vector3.zero;
					// A monster and energy due on the same block would overlap, so the energy is
					// pushed to the next block.
					if (nextEnergy == 0) {
						nextEnergy = 1;
					}
					yield return null;
				}
				// _generatedCount already includes this chunk; while it is 30 or less, energy that
				// falls due is skipped and its countdown restarts.
				if (nextEnergy == 0 && _generatedCount > 30) {
                    CreateEnergy();
                    yield return null;
                }
				// Integer Random.Range excludes its max, so monsters come every 2 or 3 blocks and
				// energy every 5 or 6.
				if (next <= 0) {
					next = Random.Range(2, 4);
				}
				if (nextEnergy <= 0) {
					nextEnergy = Random.Range (5, 7);
				}
				currentBlockPos.y += 20;
			}
		}

		/// <summary>
		/// Picks Common half the time and each thick wall a quarter of the time, then, if the pick
		/// equals the previous one, rotates Common to RightThick to LeftThick to Common, so two
		/// chunks in a row never share a pattern; a RightThick roll after RightThick becomes
		/// LeftThick.
		/// </summary>
		WallSet.WallConfig GetNextWallPattern()
		{
			WallSet.WallConfig pattern = WallSet.WallConfig.Сommon;
			var type = (Random.Range(0,2) > 0);
			if (!type) {
				pattern = (Random.Range(0, 2)>0)? WallSet.WallConfig.RightThickWall:WallSet.WallConfig.LeftThickWall;
				
			}
			if (pattern == _prevWallPattern) {
				if (pattern == WallSet.WallConfig.Сommon) {
					pattern = WallSet.WallConfig.RightThickWall;
				} else if (pattern == WallSet.WallConfig.RightThickWall) {
					pattern = WallSet.WallConfig.LeftThickWall;
				} else if (pattern == WallSet.WallConfig.LeftThickWall) {
					pattern = WallSet.WallConfig.Сommon;
				}
			}

			_prevWallPattern = pattern;

			return pattern;
		}

		/// <summary>
		/// The +1 makes the balance ranges inclusive. IsNeedJumperForChunk applies the same rule to
		/// the same _prevWall as TryPutJumper, so the fixed sizes of 15 for Common and 7 for a
		/// thick wall go exactly to chunks that start with a jumper.
		/// </summary>
		int GetNumberOfBlocksForNextChunk(WallSet.WallConfig pattern)
		{
			int ret;
			if (pattern != WallSet.WallConfig.Сommon) {
				ret = Random.Range (_currentBalance.sBlocksMin, _currentBalance.sBlocksMax + 1);
			} else {
				ret = Random.Range (_currentBalance.wBlocksMin, _currentBalance.wBlocksMax + 1);
			}
			
			if (IsNeedJumperForChunk (_prevWall, pattern)) 
			{
				ret = (pattern == WallSet.WallConfig.Сommon) 
					? 15 
					: 7;
			}
			return ret;
		}
		
		/// <summary>
		/// Each block may get a monster or, failing that, energy or a coin line at the cursor, and
		/// then one wall, with transition tiles placed at the start of the chunk.
		/// </summary>
		IEnumerator CreateRandomPattern(WallSet.WallConfig pattern, int blocksCount)
		{
			const float tunnelProbability = 0.45f;
			// The symmetric tunnel needs more than five blocks and fires about 45% of the time.
			if (blocksCount > 5 && _rnd.TrySpawnEvent(tunnelProbability)) 
			{
                yield return StartCoroutine(CreateTunnelPlaneSymetric(blocksCount));
			}

			var isJumperBelow = TryPutJumper (_prevWall, pattern);
			// Captured before the loop because the first CreateRndWall overwrites _prevWall.
			var prevPattern = _prevWall;
			if (isJumperBelow) {
				yield return null;
			}

			// No monsters on the first two blocks after a jumper; the first monster roll comes on
			// block 0 or block 1.
			var skipMonstersAfterJumperCount = 2;
			var noMonstersLineCnt = Random.Range (1, 3);
			
			int energyGeneratedThisChunk = 0;
			for (int i = 0; i < blocksCount; ++i) {
				bool monsterGenerated = false;
				noMonstersLineCnt--;
				if (noMonstersLineCnt == 0) 
				{
					int monsterIndex = _rnd.SpawnEvent(monsterProbabilities);
					// Unless the pattern is Common, RectMonster becomes MovingMonster and SpikyBig
					// becomes Spiky.
					if (monsterIndex == 3 && pattern != WallSet.WallConfig.Сommon) {
						monsterIndex = 2;
					}
					if (monsterIndex == 5 && pattern != WallSet.WallConfig.Сommon) {
						monsterIndex = 4;
					}

					var isSkipMonster = isJumperBelow && i < skipMonstersAfterJumperCount;
					// A skipped roll or a -1 index leaves the countdown at 0, so it is still
					// refilled at the end of this block.
					if (!isSkipMonster && monsterIndex >= 0)
					{
						CreateMonster ((MonsterPosition)Random.Range (0, 3), _monsters[monsterIndex], pattern);
						yield return null;
						monsterGenerated = true;
						noMonstersLineCnt = 0;
					}
				}
			    
			    
				// These spawn at the cursor before this block's wall moves it; energy comes at
				// most once per chunk and only on Common, and a coin line is tried when no energy
				// was placed.
				if (!monsterGenerated && i > 0) 
                {
					bool isEnergyGenerated = false;
					if (pattern == WallSet.WallConfig.Сommon && energyGeneratedThisChunk == 0 && _rnd.TrySpawnEvent(_currentBalance.energyProb)) 
					{
						isEnergyGenerated = CreateEnergy ();
						energyGeneratedThisChunk++;
						yield return null;
					}
					
					if (!isEnergyGenerated) 
					{
						if (pattern == WallSet.WallConfig.Сommon 
						    || pattern == WallSet.WallConfig.LeftConstriction 
						    || pattern == WallSet.WallConfig.RightConstriction) 
						{
							if (_rnd.TrySpawnEvent (_currentBalance.coin1linesProb)) 
							{
								CreateCoinLines (1);
								yield return null;
							}
						}
					}
				}

				// From RightThick to LeftThick, for example, a jumper is placed, block 0 is
				// Common, block 1 is the LeftConstriction transition and the remaining blocks are
				// LeftThick.
				if (i == 0 && !isJumperBelow) {
					var transitionTile = GetTransitionTile(prevPattern, pattern);
					CreateRndWall(transitionTile);
					yield return null;
				}else if(i == 0 && isJumperBelow && pattern != WallSet.WallConfig.Сommon) {
					CreateRndWall(WallSet.WallConfig.Сommon);
					yield return null;
				}else if(i == 1 && isJumperBelow) {
					var transitionTile = GetTransitionTile(prevPattern, pattern);
					CreateRndWall(transitionTile);
					yield return null;
				}else {
					CreateRndWall(pattern);
					yield return null;
				}

				// Higher density means shorter gaps: density 0 gives 8 blocks, 1 gives 1, and 0.5
				// gives 4.5, truncated to 4.
				if (noMonstersLineCnt <= 0) {
					noMonstersLineCnt = (int)Mathf.Lerp (
						8f, 
						1f, 
						_currentBalance.MonsterDensity);
				}
			}
		}
		
		/// <summary>
		/// Each line is four coins 1.75 units apart on a randomly chosen side, and each extra line
		/// sits 2 units lower; coins are left out of garbage generations and are removed by
		/// DespawnOldCoins.
		/// </summary>
		void CreateCoinLines(int linesCount)
		{
			for (var i = 0; i < linesCount; ++i) {
				var pos = currentBlockPos + _coinsPosOffsets[_rnd.Coin()?0:1] + new Vector3(0, -2 * i, 0);
				PoolManager.Pools ["Coins"].Spawn ("coin1", pos + new Vector3 (-1.75f, 0, 0), Quaternion.identity);
				PoolManager.Pools ["Coins"].Spawn ("coin1", pos + new Vector3 (0.0f, 0, 0), Quaternion.identity);
				PoolManager.Pools ["Coins"].Spawn ("coin1", pos + new Vector3 (1.75f, 0, 0), Quaternion.identity);
				PoolManager.Pools ["Coins"].Spawn ("coin1", pos + new Vector3 (3.50f, 0, 0), Quaternion.identity);
			}
		}
		
		/// <summary>
		/// Instantiated rather than pooled, so its garbage generation destroys it; the return value
		/// is always true.
		/// </summary>
		bool CreateEnergy()
		{
			var prefab = PrefabHolder.Instance.GetPrefab ("energy");
			var obj = Instantiate (prefab, currentBlockPos + _coinsPosOffsets [_rnd.Coin () ? 0 : 1], Quaternion.identity);
			obj.transform.parent = _entitiesParent;
			_currentGarbageGeneration.objectsToDestroy.Add (obj);
			return true;
		}
		
		void CreateBoss()
		{
			PoolManager.Pools ["Enemies"].Spawn ("Boss", currentBlockPos + _monstPosOffsets [2], Quaternion.identity);
		}
		
		/// <summary>
		/// True when leaving a thick wall for the opposite thick wall or for Common.
		/// </summary>
		bool IsNeedJumperForChunk(WallSet.WallConfig from, WallSet.WallConfig to)
		{
			if (from == WallSet.WallConfig.RightThickWall // was the right wall
			    && (to == WallSet.WallConfig.LeftThickWall || to == WallSet.WallConfig.Сommon)) {
				return true;
			}
			if (from == WallSet.WallConfig.LeftThickWall // was the left wall
			    && (to == WallSet.WallConfig.RightThickWall || to == WallSet.WallConfig.Сommon)) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Uses the same conditions as IsNeedJumperForChunk; leaving RightThick puts the jumper on
		/// the right rail, leaving LeftThick on the left.
		/// </summary>
		bool TryPutJumper(WallSet.WallConfig from, WallSet.WallConfig to)
		{
			if (from == WallSet.WallConfig.RightThickWall) // was the right wall
			{
				if (to == WallSet.WallConfig.LeftThickWall) 
				{
					return CreateJumper (true);
				}
				if (to == WallSet.WallConfig.Сommon) {
					return CreateJumper (true);
				}
			}
			
			if (from == WallSet.WallConfig.LeftThickWall) // was the left wall
			{
				if (to == WallSet.WallConfig.RightThickWall)
				{
					return CreateJumper (false);
				}
				if (to == WallSet.WallConfig.Сommon)
				{
					return CreateJumper (false);
				}
			}
			return false;
		}
		
		/// <summary>
		/// Entering a thick wall from Common or from the opposite thick wall gives the constriction
		/// of the same side; every other pair returns to unchanged.
		/// </summary>
		WallSet.WallConfig GetTransitionTile(WallSet.WallConfig from, WallSet.WallConfig to)
		{
			if (from == WallSet.WallConfig.Сommon) 
			{
				if (to == WallSet.WallConfig.LeftThickWall) 
				{
					return WallSet.WallConfig.LeftConstriction;
				}
				if (to == WallSet.WallConfig.RightThickWall) 
				{
					return WallSet.WallConfig.RightConstriction;
				}
			}
			if (from == WallSet.WallConfig.RightThickWall 
			    && to == WallSet.WallConfig.LeftThickWall) 
			{
				return WallSet.WallConfig.LeftConstriction;
			}
			if (from == WallSet.WallConfig.LeftThickWall 
			    && to == WallSet.WallConfig.RightThickWall) 
			{
				return WallSet.WallConfig.RightConstriction;
			}
			return to;
		}

		/// <summary>
		/// A monster placed on the side that a thick wall blocks is moved to Center; the monster is
		/// instantiated and later destroyed with its generation.
		/// </summary>
		GameObject CreateMonster(MonsterPosition pos, string monsterName, WallSet.WallConfig wallConfig)
		{
			if (wallConfig == WallSet.WallConfig.LeftThickWall && pos == MonsterPosition.Left) {
				pos = MonsterPosition.Center;
			}
			if (wallConfig == WallSet.WallConfig.RightThickWall && pos == MonsterPosition.Right) {
				pos = MonsterPosition.Center;
			}
			var monsterPrefab = PrefabHolder.Instance.GetPrefab(monsterName);
			var monster = Instantiate(monsterPrefab, currentBlockPos + _monstPosOffsets[(int)pos], Quaternion.identity);
			monster.GetComponent<EnemyBase>().SetHardness(_currentBalance.Hardness);
			monster.GetComponent<EnemyBase>().SetWallEnv(wallConfig);
			monster.transform.parent = _monstersParent;
			_currentGarbageGeneration.objectsToDestroy.Add (monster);
			return monster;
		}
		
		/// <summary>
		/// Wall and decoration share the cursor position, and each call counts as one 3-unit block.
		/// </summary>
		void CreateRndWall(WallSet.WallConfig wallConfig)
		{
            var pool = PoolManager.Pools["Walls"];
			var obj = pool.Spawn(WallSet.GetRandomWall(wallConfig), currentBlockPos, Quaternion.identity);
			var decor = pool.Spawn(WallSet.GetRandomDecoration(wallConfig), currentBlockPos, Quaternion.identity);
			currentBlockPos.y += 3f;
			_prevWall = wallConfig;
			
			_currentGarbageGeneration.wallsToDespawn.Add (obj);
			_currentGarbageGeneration.wallsToDespawn.Add (decor);
		}

		/// <summary>
		/// true puts the jumper at the right rail x of 13.5 and false at the left rail x of 7.48.
		/// </summary>
		bool CreateJumper(bool toTheRideSide)
		{
			var jumper = PoolManager.Pools["Tunnel"].Spawn("Jumper", currentBlockPos, Quaternion.identity);
			jumper.position = currentBlockPos + new Vector3 (toTheRideSide ? 13.5f : 7.48f, 0, 0);

			_currentGarbageGeneration.objectsToDespawn.Add (jumper);
			return true;
		}

		/// <summary>
		/// Plane i sits 2.5*(i+1) above the cursor and is left out with probability holesPercent; a
		/// frame is yielded only after a plane is actually spawned.
		/// </summary>
		IEnumerator CreateTunnelPlane(int count, float holesPercent)
		{
			float sumOffset = 0;
			for (int i = 0; i< count; ++i) {
				var offset = 2.5f;
				var zoffset = 0f;
				sumOffset += offset;
				if (!_rnd.TrySpawnEvent(holesPercent)) {
					var tunnelPlane = PoolManager.Pools["Tunnel"].Spawn("tunnel", currentBlockPos + new Vector3(0, sumOffset, zoffset), Quaternion.identity);
					tunnelPlane.parent = _wallsParent;
					tunnelPlane.localScale = Vector3.one;
					_currentGarbageGeneration.objectsToDespawn.Add (tunnelPlane);
					yield return null;
				}
			}
		}
		
		/// <summary>
		/// Solid and empty slots alternate over roughly the first quarter, the rest is solid, and
		/// the second half mirrors the first: count 7 gives 1,0,1,1,1,0,1 and count 6 gives
		/// 1,0,1,1,0,1.
		/// </summary>
		IEnumerator CreateTunnelPlaneSymetric(int count)
		{
			int[] tunnelPattern = new int[count];

			int halfCount = count / 2;
			for (int i = 0; i < halfCount; ++i)
			{
				tunnelPattern [i] = 1;
				if (i <= halfCount / 2) {
					tunnelPattern [i] = (i % 2 == 0) ? 1 : 0;
				}
			}

			// For an odd count the middle slot is always solid.
			if (count % 2 != 0) {
				tunnelPattern [halfCount] = 1;
			}

			for (int i = 0; i < halfCount; i++) {
				tunnelPattern[count - i - 1] = tunnelPattern[i];
			}

			float sumOffset = 0;
			for (int i = 0; i < count; ++i) {
				var offset = 2.5f;
				const float zoffset = 0;
				sumOffset += offset;
				if (tunnelPattern [i] == 1) {
					var tunnelPlane = PoolManager.Pools["Tunnel"].Spawn("tunnel", currentBlockPos + new Vector3(0, sumOffset, zoffset), Quaternion.identity);
					tunnelPlane.parent = _wallsParent;
					tunnelPlane.localScale = Vector3.one;
					_currentGarbageGeneration.objectsToDespawn.Add (tunnelPlane);
					yield return null;
				}
			}
		}
		
		public bool IsNeedGenNext()
		{
			if (_isCoroutineRunning)
				return false;
			return (_heroSeenCount > _generatedCount - BlockTileGenOffset);
		}
		
		/// <summary>
		/// Frees at most one generation per call; generations are added once per chunk, so about
		/// eight stay alive: after generation 8 is created, generation 0 is freed.
		/// </summary>
		IEnumerator CleanGarbage()
		{
			int generationToKill = _garbage - _generationToClear;
			// Before eight generations exist this only waits a frame; no generation number is
			// below zero, so nothing is freed.
			if (generationToKill < 0) {
				yield return null;
			}
			// The break is required because removing from garbageHeap while foreach enumerates it
			// would throw on the next step.
			foreach (var gGen in garbageHeap) {
				if (gGen.generation <= generationToKill) {
					var tunnelPool = PathologicalGames.PoolManager.Pools["Tunnel"];
					var wallsPool = PathologicalGames.PoolManager.Pools["Walls"];
					foreach (var obj in gGen.objectsToDestroy) {
						Destroy (obj);
					}
					foreach (var obj in gGen.objectsToDespawn) {
						tunnelPool.Despawn(obj);
					}
					foreach (var obj in gGen.wallsToDespawn) {
						wallsPool.Despawn(obj);
					}
					garbageHeap.Remove (gGen);
					break;
				}
			}
			yield return null;
		}
		
		/// <summary>
		/// Delivers at most one due event per call, the earliest queued first, and breaks because
		/// _events is changed while being enumerated; further due events go out on later calls.
		/// </summary>
		public void SetHeroSeen(int blocks)
		{
			if (blocks > _heroSeenCount)
				_heroSeenCount = blocks;

			foreach (var ev in _events)
			{
				if (ev.block < _heroSeenCount)
				{
					Playground.Instance.OnLevelEvent(ev);
					_events.Remove(ev);
					break;
				}
			}
		}
		public int GetGeneratedBlocksCount()
		{
			return _generatedCount;
		}
		
		public int GetGeneratedBlocksCountThisState()
		{
			return _generatedCountThisState;
		}
		
		/// <summary>
		/// Returns the last pattern picked for a GenericLevel chunk, not the config of the last
		/// wall spawned.
		/// </summary>
		public WallSet.WallConfig GetWallPattern()
		{
			return _prevWallPattern;
		}
	}

	public static class WallSet
	{
		public enum WallConfig {
			Сommon = 0,
			RightConstriction = 1,
			LeftConstriction = 2,
			RightThickWall = 3,
			LeftThickWall = 4
		}
		
		static string[] _common = new string[]{
			"pattern1-12",
			"pattern1-2",
			"pattern1-10",
			"pattern1-1",
			"pattern1-11",
			"pattern1-6",
			"pattern1-7",
			"pattern1-5",
			"pattern1-9",
			"pattern1-3",
			"pattern1-13",
			"pattern1",
			"pattern1-8",
			"pattern1-14",
			"pattern1-4",
		};
		
		static string[] _rightConstriction = new string[]{
			"pattern2-1",
			"pattern2",
			"pattern2-8",
			"pattern2-2",
			"pattern2-7",
			"pattern2-5",
			"pattern2-6",
			"pattern2-4",
			"pattern2-3",
		};
		
		static string[] _leftConstriction = new string[]{
			"pattern5-4",
			"pattern5-1",
			"pattern5-2",
			"pattern5-6",
			"pattern5-3",
			"pattern5-5"
		};
		
		static string[] _rightThickWall = new string[]{
			"pattern3-1",
			"pattern3-3",
			"pattern3-2",
			"pattern3",
			"pattern3-4",
			"pattern3-5"
		};
		
		static string[] _leftThickWall = new string[]{
			"pattern6-1",
			"pattern6-3",
			"pattern6-5",
			"pattern6-2",
			"pattern6-4",
			"pattern6"
		};
		
		/// <summary>
		/// Returns one fixed base prefab name per config, while the variety comes from
		/// GetRandomDecoration; an unknown config gives an empty string.
		/// </summary>
		public static string GetRandomWall(WallConfig wall)
		{
			switch (wall) {
				case WallConfig.Сommon:
					return "pattern1";
				case WallConfig.RightConstriction:
					return "pattern2";
				case WallConfig.LeftConstriction:
					return "pattern5";
				case WallConfig.RightThickWall:
					return "pattern3";
				case WallConfig.LeftThickWall:
					return "pattern6";
			}
			
			return string.Empty;
		}
		
		/// <summary>
		/// Reads DynamicLevelGenerator._rnd, so a generator's Awake must have run first.
		/// </summary>
		public static string GetRandomDecoration(WallConfig wall)
		{
			switch (wall) {
				case WallConfig.Сommon:
					return DynamicLevelGenerator._rnd.FromArray(_common);
				case WallConfig.RightConstriction:
					return DynamicLevelGenerator._rnd.FromArray(_rightConstriction);
				case WallConfig.LeftConstriction:
					return DynamicLevelGenerator._rnd.FromArray(_leftConstriction);
				case WallConfig.RightThickWall:
					return DynamicLevelGenerator._rnd.FromArray(_rightThickWall);
				case WallConfig.LeftThickWall:
					return DynamicLevelGenerator._rnd.FromArray(_leftThickWall);
			}
			
			return string.Empty;
		}
	
	}
}
