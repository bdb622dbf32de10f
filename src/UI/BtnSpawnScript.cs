/*
 * A choice-menu button that spawns its chosen block into the field. SpawnOBject hides the menu and
 * fires BlockSpawned. It then instantiates the prefab with this button's Block rotation and color,
 * tries a fixed series of start cells, parents the block under the manager, decrements the block
 * count in counted modes, and registers the block as current before spawning its shadow.
 */
using Blocks;
using GameControl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	public class BtnSpawnScript : MonoBehaviour
	{
		public Block SpawnPrefab;
		private V3Int _lastUsedCell = new V3Int(0, 0, 0);

		private RandBlockParameters _currentRandBlockPars = new RandBlockParameters();
		private RandBlockParameters _lastTurnRandBlockPars = new RandBlockParameters();

		public RandBlockParameters LastTurnRandBlockPars
		{
			get => _lastTurnRandBlockPars;
			set => _lastTurnRandBlockPars = value;
		}

		public RandBlockParameters CurrentRandBlockPars
		{
			get { return _currentRandBlockPars; }
			set { _currentRandBlockPars = value; }
		}

		private GameManager _gmi;

		/// <summary>
		/// Fetches GameManager.Instance whenever the cached field is null and keeps it for later
		/// calls.
		/// </summary>
		private GameManager GMI
		{
			get
			{
				if (_gmi == null)
				{
					_gmi = GameManager.Instance;
				}
				return _gmi;
			}
		}

		private bool _hasCustomSpawnPos;
		private V3Int _customSpawnPos;

		public Block Block { get; set; }

		/// <summary>
		/// Once set, the custom position replaces the level's start position for every later spawn
		/// from this button, since nothing here clears it.
		/// </summary>
		public void SetCustomSpawnPosition(V3Int customPos)
		{
			_hasCustomSpawnPos = true;
			_customSpawnPos = customPos;
		}

		//最初の座標を取得
		public void SpawnOBject()
		{
			//ブロック設置時にスライダー正規化
			GMI.MoveBlockSlider.handleRect.GetComponent<SliderHandle>().EnableSlider();

			GMI.isBlockSpawned = true; //ブロックが設置されたよフラグ
			GMI.chooseMenuSetting.ChooseMenu.gameObject.SetActive(false); //選択メニューを非アクティブ
			GMI.chooseMenuIsActive = false;

			GameSignals.BlockSpawned.Fire();

			GMI.DestroyChooseMenuBlocks();
			GMI.RememberSpawnButtonsLastTurnRandBlockPars();

			var newBlock = Instantiate<Block>(SpawnPrefab);
			//新しいブロックの色をランダムにする
			newBlock.InitializeBlockParts(false);
			// The new block copies the displayed block's Y rotation count, and the loop below
			// applies it as that many RotateBlockPartsIndexes calls about Y.
			var randRotNum = Block.rndRotY;
			newBlock.rndRotY = randRotNum;


			foreach (var part in newBlock.blockParts)
			{
				part.gameObject.layer = LayerMask.NameToLayer("SimpleBlock"); 
				var collider = part.gameObject.AddComponent<BoxCollider>(); 
				collider.isTrigger = true; 
			}

			//色を固定に
			newBlock.PaintBlock(Block.Color);

			for (int i = 0; i < randRotNum; i++)
			{
				newBlock.RotateBlockPartsIndexes(new V3Int(0, 1, 0));
			}

			//fieldIndexに反映
			newBlock.FieldIndex = new V3Int(0, 0, 0);

			var lvConf = GMI.LevelConfig;

			// The default start is the level's start X and Z, at a height of the field height plus
			// the configured gap above it.
			var startPos = _hasCustomSpawnPos ? _customSpawnPos : new V3Int(lvConf.BlockStartX, lvConf.Height + lvConf.SpaceBetweenBlockAndUpperLimit, lvConf.BlockStartZ);
			var posFound = newBlock.PutIntoFieldStartPos(startPos);

			// If the start cell fails, the fallback order is x+1, x−1, z+1, z−1, then x+2, x−2,
			// z+2, z−2. If all nine cells fail, it only logs an error and continues with the rest
			// of the spawn.
			if (!posFound)
			{
				var testPos = startPos + new V3Int(1, 0, 0);
				posFound = newBlock.PutIntoFieldStartPos(testPos);

				if (!posFound)
				{
					testPos = startPos + new V3Int(-1, 0, 0);
					posFound = newBlock.PutIntoFieldStartPos(testPos);

					if (!posFound)
					{
						testPos = startPos + new V3Int(0, 0, 1);
						posFound = newBlock.PutIntoFieldStartPos(testPos);

						if (!posFound)
						{
							testPos = startPos + new V3Int(0, 0, -1);
							posFound = newBlock.PutIntoFieldStartPos(testPos);

							if (!posFound)
							{
								testPos = startPos + new V3Int(2, 0, 0);
								posFound = newBlock.PutIntoFieldStartPos(testPos);

								if (!posFound)
								{
									testPos = startPos + new V3Int(-2, 0, 0);
									posFound = newBlock.PutIntoFieldStartPos(testPos);

									if (!posFound)
									{
										testPos = startPos + new V3Int(0, 0, 2);
										posFound = newBlock.PutIntoFieldStartPos(testPos);

										if (!posFound)
										{
											testPos = startPos + new V3Int(0, 0, -2);
											posFound = newBlock.PutIntoFieldStartPos(testPos);

											if (!posFound)
											{
												Debug.LogError("CANNOT SPAWN BLOCK AT ALL!");
											}
										}
									}
								}
							}
						}
					}
				}
			}

			newBlock.transform.parent = GMI.BlockParent;

			GMI.ArrowOn();
			AudioPlayer.Instance.PlaySound_BlockAppear();

			// The block count only drops when the level does not use time and classic mode is off.
			if (!lvConf.UseTime && !GameManager.IsClassicMode)
			{
				GMI.CntOfBlocks--;
				GMI.CountOfBlocks.text = GMI.CntOfBlocks.ToString();
			}

			GMI.currentBlock = newBlock;
			GMI.BlockList.Add(GMI.currentBlock);
			GMI.SpawnShadowBlock();
		}

		public void RememberLastTurnRandBlockPars()
		{
			// Builds a new RandBlockParameters from the current ones rather than storing the same
			// reference.
			LastTurnRandBlockPars = new RandBlockParameters(CurrentRandBlockPars);
		}
	}
}
