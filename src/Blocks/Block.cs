/*
 * Defines one game piece on a 3D integer grid: each BlockPart sits at the block's fieldIndex plus
 * its own IndexOffset, and the block moves and rotates by changing those indices. Moves and
 * rotations are tested part by part with BlockPart.CanBeMoved. The block's cells in the shared
 * GameManager.FieldArr are cleared before its index or offsets change and written back afterwards,
 * then the transforms are refreshed. A separate shadow block follows the current block after every
 * successful move or rotation: it is placed at the current block and dropped until it lands, and
 * it never writes into FieldArr. After landing, CheckBlockPlacement paints floor tiles and may
 * cost one HP, and CheckUndoBlockPlace reverses that.
 */
using GameControl;
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

namespace Blocks
{
    public class Block : MonoBehaviour
    {
        public static readonly int MAX_BLOCK_LENGTH = 4;
        public static readonly int MIN_COUNT_OF_CHILDREN = 1;


        [SerializeField] private BlockType blockType;

        [SerializeField] private bool isSymmetrical;

        [SerializeField] private bool _isInverted;

        [SerializeField] private V3Int fieldIndex;

        [SerializeField] private float blockRandomizeWeight = 1f; //на этот коэффициент умножается сумма весов блоков при рандомном выборе блока для спавна

        public bool IsInverted => _isInverted;
        public BlockType BlockType { get => blockType; set => blockType = value; }
        public bool IsSymmetrical => isSymmetrical;

        public V3Int FieldIndex { get => fieldIndex; set => fieldIndex = value; }

        public float BlockRandomizeWeight { get => blockRandomizeWeight; set => blockRandomizeWeight = value; }

        /// <summary>
        /// Wraps the public inPlace field, so both names read and write the same landing flag.
        /// </summary>
        public bool InPlace { get => inPlace; set => inPlace = value; }
        public bool ScoreIsCounted { get; set; }


        /// <summary>
        /// Start copies its length into countOfChild, and InitializeBlockParts replaces every slot
        /// with a freshly instantiated part. Most loops below assume no slot is null.
        /// GetHighestBlockPart and HasBrokenBlockParts are the exceptions.
        /// </summary>
        public BlockPart[] blockParts; //array contained all parts of block 
        /// <summary>
        /// Set to true by Move when a downward step fails, and cleared after a successful move if
        /// one more step down is still possible. DropBlock and the shadow drop loops keep stepping
        /// down until it becomes true.
        /// </summary>
        public bool inPlace; //flag if block is sitting of another block or floor
        public int countOfChild;

        public bool CanSort = false; //на блоке еще есть такие куски, которые можно сложить (желтый цвет например) 

        public COLORS Color; //тек. цвет блока

        /// <summary>
        /// Read by GetBlockColorByRotY to choose between DefaultColor and DefaultColorVertical.
        /// </summary>
        public int rndRotY; //Random int value of rotation of block axis Y fot chooseMenu blocks

        public Transform centerOfBlock = null; //Transform центра блока вокруг которого блок вращается на менюшке выбора блоков

        private GameManager _gmi;

        /// <summary>
        /// Caches GameManager.Instance on first use. While Instance is still null, every access
        /// asks again.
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

        public bool isShadowBlock;  //определение является ли этот блок теневым (весь блок вместе со всеми его прикрепленными кусками)

        public bool isChooseMenuBlock; //блок в менюшке выбора блоков

        [SerializeField] private GameObject BlockPartPrefab;  //Префаб который добавлять в блок

        public COLORS DefaultColor; //стартовый цвет блоков данного типа, 
        public COLORS DefaultColorVertical; //стартовый цвет блоков данного типа, когда они стоят вертикально (колонной)



        void Start()
        {
            // Captured once at Start, so later changes to blockParts do not update countOfChild.
            countOfChild = blockParts.Length;
        }


        #region SORT AWAY

        public FadeState FadeState { get; set; }

        /// <summary>
        /// Returns true only when no block in the list has CanSort set, and true for an empty list.
        /// When any block can still sort, it logs an error and returns false.
        /// </summary>
        public static bool BlocksCanNotSort(List<Block> blocksList)
        {
            bool res = true;
            blocksList.ForEach((block) =>
            {
                if (block.CanSort) res = false;
            });
            if (!res) Debug.LogError("We needed more loops here!!!");
            return res;
        }

        #endregion

        /**
	     * Метод создает все BLOCK PART, которые являются фундаментом создаваемого блока
	     * в отдельный метод, нежели перенести в метод create Block. кэш на ссылку 
	     * всех BlockPArt
	     */
        public void InitializeBlockParts(bool forChooseBlockMenu = false)
        {
            // For each template part, spawns a prefab copy under this transform, copies
            // IndexOffset and the Block reference, destroys the template and stores the copy in
            // the same slot. In the choose menu a part keeps the prefab scale and an unscaled
            // offset position. Otherwise both are scaled, e.g. offset (1,0,2) with factor 0.5
            // gives local position (0.5,0,1).
            for (int i = 0; i < blockParts.Length; i++)
            {
                BlockPart bp = blockParts[i];
                GameObject newBlockPart = Instantiate(BlockPartPrefab, Vector3.zero, Quaternion.identity, gameObject.transform);
                if (forChooseBlockMenu)
                {                   
                    newBlockPart.transform.localPosition = bp.IndexOffset.ToVector3(); 
                }
                else
                {
                    newBlockPart.transform.localPosition = bp.IndexOffset.ToVector3() * GMI.BlockPartScaleFactor;
                    newBlockPart.transform.localScale = GameManager.Instance.BlockPartScaleFactorV3;
                }
                newBlockPart.GetComponent<BlockPart>().IndexOffset = bp.IndexOffset;
                newBlockPart.GetComponent<BlockPart>().Block = bp.Block;
                Destroy(blockParts[i].gameObject);
                blockParts[i] = newBlockPart.GetComponent<BlockPart>();
            }
        }

        ///<summary>
        ///@return DefaultColor or DefaultColorVertical depends on rndRotY
        ///</summary>
        public COLORS GetBlockColorByRotY()
        {
            // For the four L shapes, rndRotY 1 or 3 gives the vertical color. Z_shape_h1 is
            // vertical for any of 0 to 3, SZ_shape_h2 for 0 or 1, and SZ_shape_h3 for 2 or 3.
            // Every other type or value falls through to DefaultColor, e.g. L_shape_31 with
            // rndRotY 2 gives DefaultColor.
            switch (blockType)
            {
                case BlockType.L_shape_112:
                    switch (rndRotY)
                    {
                        case 1:
                        case 3:
                            return DefaultColorVertical;

                        default:
                            return DefaultColor;
                    }
                case BlockType.L_shape_13:
                    switch (rndRotY)
                    {
                        case 1:
                        case 3:
                            return DefaultColorVertical;

                        default:
                            return DefaultColor;
                    }
                case BlockType.L_shape_211:
                    switch (rndRotY)
                    {
                        case 1:
                        case 3:
                            return DefaultColorVertical;

                        default:
                            return DefaultColor;
                    }
                case BlockType.L_shape_31:
                    switch (rndRotY)
                    {
                        case 1:
                        case 3:
                            return DefaultColorVertical;

                        default:
                            return DefaultColor;
                    }
                case BlockType.Z_shape_h1:
                    switch (rndRotY)
                    {
                        case 0:
                        case 1:
                        case 2:
                        case 3:
                            return DefaultColorVertical;

                        default:
                            return DefaultColor;
                    }

                case BlockType.SZ_shape_h2:
                    switch (rndRotY)
                    {
                        case 0:
                        case 1:
                            return DefaultColorVertical;

                        default:
                            return DefaultColor;
                    }

                case BlockType.SZ_shape_h3:
                    switch (rndRotY)
                    {
                        case 2:
                        case 3:
                            return DefaultColorVertical;

                        default:
                            return DefaultColor;
                    }


            }
            return DefaultColor;

        }

        /// <summary>
        /// Паинт все кусочки его блока текущим цветом
        /// </summary>
        public void PaintBlock()
        {
            PaintBlock(Color);
        }

        /// <summary>
        /// Паинт все кусочки его блока указанным цветом
        /// </summary>
        public void PaintBlock(COLORS color)
        {
            // Color is stored before the loop because the loop reads the field, not the parameter.
            // Each part gets its own material instance for that color.
            this.Color = color;
            foreach (BlockPart bp in blockParts)
            {
                bp.PaintBlockPart(GMI.GetMaterialInstance(GMI.GetMaterial(Color)));
            }
        }

        ///<summary>
        /// Вращает блок на 90 градусов в противоположную относительно rotationType сторону, если это возможно
        ///</summary>
        ///<param name = "rotationType "> Тип Вращения, если (1,0,0), то вращение по оси X,
        ///если хотим, чтобы вращение было отрицательным, то нужно умножить rotationType на -1 
        ///</param>
        ///<param name="dontCheck"> Не производить проверок при повороте блока - это нужно когда блок на всплывает после очистки и удержании пальца на экране. В этот, в этот момент в местах где стоит блок могуть быть null в FieldArr </param>
        public void RotateBlock(V3Int rotationType, bool dontCheck = false)
        {
            //формирование сдвигов при проверке вращения блока 
            List<V3Int> rotationShifts = new List<V3Int>() 
            { new V3Int(0, 0, 0), new V3Int(-1, 0, 0), new V3Int(1, 0, 0),
                new V3Int(0, 0, -1), new V3Int(0, 0, 1), new V3Int(-1, 0, -1),
                new V3Int(-1, 0, 1), new V3Int(1, 0, -1), new V3Int(1, 0, 1),
                new V3Int(-2, 0, 0), new V3Int(2, 0, 0), new V3Int(0, 0, -2),
                new V3Int(0, 0, 2), new V3Int(-1, 0, -2), new V3Int(-2, 0, -1),
                new V3Int(-2, 0, 1), new V3Int(-1, 0, 2), new V3Int(1, 0, 2),
                new V3Int(2, 0, 1), new V3Int(2, 0, -1), new V3Int(1, 0, -2),
                new V3Int(-3, 0, 0), new V3Int(0, 0, 3), new V3Int(3, 0, 0),
                new V3Int(0, 0, -3)
            };

            // The shifts are tried in this order: no shift, then one-cell steps, diagonals,
            // two-cell and knight-like offsets, and finally three-cell steps. All shifts lie in X
            // and Z, so a rotation is never pushed vertically. The first shift the rotated shape
            // accepts is used.
            bool rotationSuccessful = true; //флаг проверки возможности вращения блока
            //вращение блока и проверка можно ли живым кусочкам блока перемещаться по сдвигам
            RotateBlockPartsIndexes(rotationType);
            V3Int rightShift = new V3Int(0, 0, 0); //сдвиг при котором вращение возможно

            foreach(V3Int rotationShift in rotationShifts)
            {
                if (!BlockCanBeMoved(rotationShift))
                {
                    rotationSuccessful = false;
                    continue;
                } else
                {
                    rotationSuccessful = true;
                    rightShift = rotationShift;
                    break;
                }
            }

            //возвращение блоков назад по индексам
            RotateBlockPartsIndexes(-rotationType);

            // A shadow block, or a call with dontCheck, rotates even when no shift fits. In that
            // case rightShift stays (0,0,0).
            if (!rotationSuccessful && !isShadowBlock && !dontCheck)
            {
                Debug.Log("Block part cannot be rotated.");
                return; //действие вращения не выполняется
            }
            
            if ( !isShadowBlock && !dontCheck) ResetBlockPartsIntoFieldArr();
            RotateBlockPartsIndexes(rotationType);
            // Runs before the kick shift is applied. If Move succeeds, it calls
            // ShadowBlockChangePos and places the shadow again at the shifted index.
            if (!isShadowBlock && GMI.shadowBlock) ShadowBlockChangeRotation(rotationType);

            // resetFieldArrAllowed is false because the old cells were already cleared above. A
            // zero shift that fails leaves the block where it is and does not change inPlace,
            // since the shift is not downward.
            Move(rightShift, false);
            // Move already writes the parts on success, but it skips the write when it refuses the
            // shift, so this write covers that case too.
            if (!isShadowBlock && !dontCheck) WriteBlockPartsIntoFieldArr();
            PutBlockPartsIntoIndexPosition();
        }

        /// <summary>
        /// Rotates every part's offset. Passing the negated vector undoes the rotation, which
        /// RotateBlock relies on.
        /// </summary>
        public void RotateBlockPartsIndexes(V3Int rotationType)
        {
            foreach (BlockPart bp in blockParts)
                bp.RotateBlockPartIndex(rotationType);
        }

        // обновляют transform После вращения BlockPart
        private void PutBlockPartsIntoIndexPosition()
        {
            foreach (BlockPart bp in blockParts)
            {
                bp.PutBlockPartIntoIndexPosition();
            }
        }

        /// <summary>
        /// Инициализация блока на игровом поле - жесткая привязка к fieldIndex\n
        /// </summary>
        /// <returns> задает/обновляет СТАРТОВЫЙ Index этого блока и позицию блока </returns>
        public bool PutIntoFieldStartPos(V3Int startIndex, bool dontWrite = false, bool forChooseMenu = false)
        {
            // SetIndexIntoFieldStart lifts fieldIndex so that the lowest part lands on
            // startIndex.y. The return value is the write result, or true when dontWrite is set.
            // Choose-menu blocks skip part repositioning so they keep the unscaled positions set
            // by InitializeBlockParts.
            SetIndexIntoFieldStart(startIndex);       
            if (!forChooseMenu) PutBlockPartsIntoIndexPosition();            
            PutIntoIndexPosition();
            if (!dontWrite)
            {
                return WriteBlockPartsIntoFieldArr();
            }
            else
                return true;
        }

        /// <summary>
        /// Unlike PutIntoFieldStartPos, this uses startIndex unchanged, with no lowest-part
        /// correction, and never writes to FieldArr.
        /// </summary>
        public void PutIntoFieldStartPosShadow(V3Int startIndex)
        {

            SetIndexIntoFieldStartShadow(startIndex);
            PutIntoIndexPosition();

        }

        private void SetIndexIntoFieldStartShadow(V3Int startIndex)
        {
            fieldIndex = startIndex;
        }

        private void SetIndexIntoFieldStart(V3Int startIndex)
        {
            // Worked example: a lowest offset y of -1 with startIndex (2,5,3) gives fieldIndex
            // (2,6,3), so the lowest part sits at global y 5.
            int lowestOffsetY = GetLowestBlockPart().IndexOffset.y;
            var localFieldIndex = startIndex;
            localFieldIndex.y -= lowestOffsetY;
            fieldIndex = localFieldIndex;
        }



        // устанавливая BLOCK на место пустой клетки
        public void PutIntoIndexPosition()
        {
            // Centers the grid on the parent's origin and lifts cell centers by half a cell. With
            // FloorRowCount 4 and factor 1, the x correction is -2 + 0.5 = -1.5, so index 0 maps
            // to x -1.5 and index 3 to x 1.5.
            Vector3 correctionVector = new Vector3(
                -GMI.LevelConfig.FloorRowCount * GMI.BlockPartScaleFactor / 2 + GMI.BlockPartScaleFactor / 2,
                (GMI.BlockPartScaleFactor / 2),
                (-GMI.LevelConfig.FloorColCount) * GMI.BlockPartScaleFactor / 2 + GMI.BlockPartScaleFactor / 2);

            transform.localPosition = (fieldIndex.ToVector3() * GMI.BlockPartScaleFactor) + correctionVector;
        }
        /// <summary>
        /// записывает контроллер значений кусочков блока в соответствующие ячейки в fieldArr
        /// </summary>
        /// <returns></returns>
        public bool WriteBlockPartsIntoFieldArr()
        {
            // Every part is checked before any is written, so one blocked cell returns false and
            // leaves FieldArr untouched.
            foreach (BlockPart bp in blockParts)
            {
                if (!bp.CouldBeWritedIntoFieldArr(fieldIndex))
                {
                    return false;
                }
                    
            }

            foreach (BlockPart bp in blockParts)
                bp.WriteBlockPartIntoFieldArr(fieldIndex);
            return true;
        }

        //очищает контроллер к новому положению блока 
        public void ResetBlockPartsIntoFieldArr()
        {
            // Uses the current fieldIndex and offsets, so it must run before either of them
            // changes.
            foreach (BlockPart bp in blockParts)
                bp.ResetBlockPartFromFieldArr(fieldIndex);
        }

        //сдвигаем блок на movingIndexShift
        //возвращает то, удалось ли сдвинуть или нет.
        public bool Move(V3Int movingIndexShift, bool resetFieldArrAllowed = true)
        {
            // A refused downward step is how a block learns it has landed. A refused sideways step
            // leaves inPlace unchanged.
            if (!BlockCanBeMoved(movingIndexShift))
            {
                if (movingIndexShift == new V3Int(0, -1, 0)) inPlace = true;                
                return false;
            }
            // The order matters: clear the old cells, change the index, then write the new cells.
            // Shadow blocks skip both the clear and the write, so they never occupy FieldArr.
            if (!isShadowBlock && resetFieldArrAllowed) ResetBlockPartsIntoFieldArr();
            fieldIndex += movingIndexShift;
            PutIntoIndexPosition();
            if (!isShadowBlock) WriteBlockPartsIntoFieldArr();
            // A successful move never sets inPlace itself. It only clears the flag when the block
            // can still fall one more cell.
            if (BlockCanBeMoved(new V3Int(0, -1, 0))) inPlace = false;
            
            // The shadow is updated only from the real block and only while a shadow exists. The
            // shadow's own Move calls skip this line, so they do not recurse.
            if (!isShadowBlock && GMI.shadowBlock) ShadowBlockChangePos();

            return true;
        }

        /// <summary>
        /// Clears the shadow's landed flag and places it at the current block's index. It then
        /// steps the shadow down until a refused downward Move sets InPlace, and finally fixes
        /// overlaps and visibility in CheckShadowBpCells.
        /// </summary>
        public void ShadowBlockChangePos()
        {
            GMI.shadowBlock.InPlace = false;
            GMI.shadowBlock.PutIntoFieldStartPosShadow(GMI.currentBlock.FieldIndex);

            while (!GMI.shadowBlock.InPlace)
                GMI.shadowBlock.Move(new V3Int(0, -1, 0));
            GMI.shadowBlock.CheckShadowBpCells();
        }

        public void ShadowBlockChangeRotation(V3Int rotationType)
        {    
            GMI.shadowBlock.InPlace = false;
            // The shadow starts at the current block's X and Z, one layer below the current
            // block's lowest part. It is destroyed when that layer falls outside 0 up to Height
            // plus SpaceBetweenBlockAndUpperLimit.
            V3Int localShadowBlockIndex = new V3Int(GMI.currentBlock.FieldIndex.x, GMI.currentBlock.GetLowestBlockPart().GetGlobalIndex().y - 1, GMI.currentBlock.FieldIndex.z);
            if (localShadowBlockIndex.y >= 0 && localShadowBlockIndex.y < (GMI.LevelConfig.Height + GMI.LevelConfig.SpaceBetweenBlockAndUpperLimit))
                GMI.shadowBlock.PutIntoFieldStartPosShadow(localShadowBlockIndex);
            else
                Destroy(GMI.shadowBlock.gameObject);
            // isShadowBlock is set on the shadow, so this rotation never touches FieldArr.
            GMI.shadowBlock.RotateBlock(rotationType, false);
            while (!GMI.shadowBlock.InPlace)
                GMI.shadowBlock.Move(new V3Int(0, -1, 0));
            GMI.shadowBlock.CheckShadowBpCells();
        }

        /// <summary>
        /// Lifts the shadow out of the floor and out of cells held by other blocks, then sets
        /// visibility and materials. A part whose index falls outside the array ends the whole
        /// method early, which also skips the material update below.
        /// </summary>
        public void CheckShadowBpCells()
        {
            foreach (BlockPart bp in blockParts)
            {
                
                V3Int shadowBlockPartIndex = bp.GetGlobalIndex();

                // Raises the whole shadow one layer at a time until this part is at y 0 or above,
                // then moves the transform once.
                if (shadowBlockPartIndex.y < 0)
                {
                    while (shadowBlockPartIndex.y < 0)
                    {
                        bp.Block.FieldIndex += new V3Int(0, 1, 0);
                        shadowBlockPartIndex = bp.GetGlobalIndex();
                    }
                    bp.Block.PutIntoIndexPosition();
                }

                shadowBlockPartIndex = bp.GetGlobalIndex();
                if (!bp.IndexIsInsideArray()) return;

                // A cell held by a block other than the current one pushes the shadow up one
                // layer, and the recursive call checks every part again. A cell held by the
                // current block, or an entry with no cell, makes the part visible. A null FieldArr
                // entry leaves the renderer as it was.
                if (GMI.FieldArr[shadowBlockPartIndex.x, shadowBlockPartIndex.y, shadowBlockPartIndex.z] != null && GMI.FieldArr[shadowBlockPartIndex.x, shadowBlockPartIndex.y, shadowBlockPartIndex.z].GetCell() != null && GMI.FieldArr[shadowBlockPartIndex.x, shadowBlockPartIndex.y, shadowBlockPartIndex.z].GetCell().Block != GMI.currentBlock)
                {
                    bp.Block.FieldIndex += new V3Int(0, 1, 0);
                    bp.Block.PutIntoIndexPosition();                    
                    CheckShadowBpCells();

                } else if (GMI.FieldArr[shadowBlockPartIndex.x, shadowBlockPartIndex.y, shadowBlockPartIndex.z] != null && GMI.FieldArr[shadowBlockPartIndex.x, shadowBlockPartIndex.y, shadowBlockPartIndex.z].GetCell() != null && GMI.FieldArr[shadowBlockPartIndex.x, shadowBlockPartIndex.y, shadowBlockPartIndex.z].GetCell().Block == GMI.currentBlock)                
                    bp.GetComponent<MeshRenderer>().enabled = true;
                
                else if (GMI.FieldArr[shadowBlockPartIndex.x, shadowBlockPartIndex.y, shadowBlockPartIndex.z] != null && GMI.FieldArr[shadowBlockPartIndex.x, shadowBlockPartIndex.y, shadowBlockPartIndex.z].GetCell() == null)                
                    bp.GetComponent<MeshRenderer>().enabled = true;
            }

            foreach (BlockPart part in blockParts)
            {
                // Parts at or above LevelConfig.Height use the can't-drop material; lower parts
                // use the normal shadow material.
                part.GetComponent<MeshRenderer>().material = GMI.GetMaterialInstance((part.GetGlobalIndex().y >= GMI.LevelConfig.Height) ? GMI._Materials.ShadowBlockCantDropMat : GMI._Materials.ShadowBlockMat);
            }
            GMI.currentBlock.EnableMeshRenderer(true);

            // Shows the current block, then hides any shadow parts that overlap it.
            TurnOffIntersectedMeshRenderers(GMI.currentBlock);
            return;
        }


        //Проверяем есить ли рядом блоки с таким же цветом
        public void CheckBlockPlacement(bool dontDeductHp = false)
        {

            bool attachedToSameColorBlock = false;
            bool hasCorrectPlaceShadowColorFloors = false; 
            foreach (BlockPart bp in blockParts)
            {
                V3Int bpIndex = bp.GetGlobalIndex();
                if (bpIndex.y == 0)
                {
                    FloorTile floorTile = GMI.floorArr[bpIndex.x, bpIndex.z];
                    if (bp.Block.Color == floorTile.Color)
                        hasCorrectPlaceShadowColorFloors = true;
                    floorTile.Paint(bp.Block.Color);  
                }
                if ((bp.GetRightNeighbour() != null && bp.GetRightNeighbour().Block.Color == Color)
                    || (bp.GetLeftNeighbour() != null && bp.GetLeftNeighbour().Block.Color == Color)
                    || (bp.GetForwardNeighbour() != null && bp.GetForwardNeighbour().Block.Color == Color)
                    || (bp.GetBackNeighbour() != null && bp.GetBackNeighbour().Block.Color == Color)
                    || (bp.GetDownNeighbour() != null && bp.GetDownNeighbour().Block.Color == Color)
                    || (bp.GetUpNeighbour() != null && bp.GetUpNeighbour().Block.Color == Color))
                    attachedToSameColorBlock = true;                
            }

            if (!attachedToSameColorBlock && !hasCorrectPlaceShadowColorFloors && !dontDeductHp)
            {
                // HP is decremented before indexing, so the image that fades is the one at the new
                // HP, e.g. going from 3 to 2 fades HpImages[2]. SetUpdate with isIndependentUpdate
                // makes the tween ignore Time.timeScale.
                GMI.HP--;

                GMI.HpImages[GMI.HP].DOFade(0f, GMI.HpDisappearTime).SetEase(GMI.hpCurva).SetUpdate(isIndependentUpdate: true);
                AudioPlayer.Instance.PlaySound_BlockWrongPlacing();
                GMI.hpDeducted = true; //флаг текущего разбора полетов о потере hp

                AnimationsSetting anSet = GMI.animationsSetting;
                if (GMI._Materials.HpDeductedAnim)
                {
                    // Plays the HP-loss animation with offsets from the settings and a random
                    // duration between the configured minimum and maximum.
                    GMI.PlayAnimation(GMI._Materials.HpDeductedAnim, new Vector2(anSet.HD_minOffset, anSet.HD_maxOffset), UnityEngine.Random.Range(anSet.HD_minRndDuration, anSet.HD_maxRndDuration), true,
                        anSet.HD_MK_Glow_Power, anSet.HD_MK_Glow_Tex_Strength);
                }
            }


        }

        /// <summary>
        ///Аналог CheckBlockPlacement() корректирует/обновляет состояния FloorTile
        ///так, как будто блок куда-то уехал, кто-то не паивет, кто-то запаил.
        /// </summary>
        public void CheckUndoBlockPlace()
        {

            bool attachedToSameColorBlock = false;
            bool hasCorrectPlaceShadowColorFloors = false; //находится ли где-то в FieldArr FloorTile с таким же цветом, как у данного блока 
            foreach (BlockPart bp in blockParts)
            {
                V3Int bpIndex = bp.GetGlobalIndex();
                if (bpIndex.y == 0)
                {
                    FloorTile floorTile = GMI.floorArr[bpIndex.x, bpIndex.z];
                    // A tile that cannot go back to its previous color counts as a correct floor
                    // match, the same role the color match plays in CheckBlockPlacement.
                    if (!floorTile.TryToPaintToPrevColor())
                        hasCorrectPlaceShadowColorFloors = true;
                }
                if ((bp.GetRightNeighbour() != null && bp.GetRightNeighbour().Block.Color == Color)
                    || (bp.GetLeftNeighbour() != null && bp.GetLeftNeighbour().Block.Color == Color)
                    || (bp.GetForwardNeighbour() != null && bp.GetForwardNeighbour().Block.Color == Color)
                    || (bp.GetBackNeighbour() != null && bp.GetBackNeighbour().Block.Color == Color)
                    || (bp.GetDownNeighbour() != null && bp.GetDownNeighbour().Block.Color == Color)
                    || (bp.GetUpNeighbour() != null && bp.GetUpNeighbour().Block.Color == Color))
                    attachedToSameColorBlock = true;
            }

            if (!attachedToSameColorBlock && !hasCorrectPlaceShadowColorFloors)
            {
                // HP is incremented first and then HpImages[HP - 1] fades back in. Going from 2 to
                // 3 restores image 2, the same one CheckBlockPlacement faded.
                GMI.HP++;
                GMI.HpImages[GMI.HP - 1].DOFade(1f, GMI.HpDisappearTime).SetEase(GMI.hpCurva).SetUpdate(isIndependentUpdate: true);
            }
        }

        /// <summary>
        /// возвращает количество очков за этот блок 
        /// по паттерну: число кусочков блока * 100 = кол-во очков
        /// </summary>
        public int GetScore()
        {
            // Counts array slots, so a four-part block scores 400 points.
            return blockParts.Length * 100;
        }

        public void DropBlock()
        {
            // Shadow blocks are never dropped here. The loop ends only when a refused downward
            // Move sets inPlace.
            while (!inPlace && !isShadowBlock)
                Move(new V3Int(0, -1, 0));
        }

        /// <summary>
        /// For each of this block's parts, the inner loop stops at the first part of checkingBlock
        /// for which TurnOffMeshRendererIfIntersectedWith returns true.
        /// </summary>
        public void TurnOffIntersectedMeshRenderers(Block checkingBlock)
        {
            foreach (BlockPart blockPart in blockParts)
            {
                foreach (BlockPart bpToCheck in checkingBlock.blockParts)
                {
                    if (blockPart.TurnOffMeshRendererIfIntersectedWith(bpToCheck))
                        break;

                }

            }


        }

        /// <summary>
        /// Same pass as the overload above, but against an arbitrary list of parts.
        /// </summary>
        public void TurnOffIntersectedMeshRenderers(List<BlockPart> checkingBpList)
        {
            foreach (BlockPart blockPart in blockParts)
            {
                foreach (BlockPart bpToCheck in checkingBpList)
                {
                    if (blockPart.TurnOffMeshRendererIfIntersectedWith(bpToCheck))
                        break;

                }

            }
        }

        /// <summary>
        /// Applies the same visibility to every part; EnableCollider below does the same for
        /// colliders.
        /// </summary>
        public void EnableMeshRenderer(bool value)
        {
            foreach (BlockPart blockPart in blockParts)
            {
                blockPart.EnableMeshRenderer(value);
            }
        }

        public void EnableCollider(bool value)
        {
            foreach (BlockPart blockPart in blockParts)
            {
                blockPart.EnableCollider(value);
            }
        }


        //Запускает анимацию для кусочков блока мигания и отскока (после этого блок удалится из скрипта ControlField)

        /// <param name="resetFromFieldArrayNeeded">Если ==true то блок нужно убрать из FieldArr 
        /// также эта переменная указывает, что кусочкам блока необходимо сменить текстуру </param>
        public void DestroyAnim(bool resetFromFieldArrayNeeded = false)
        {
            // FadeState becomes Out as soon as the animations start, not when they end.
            foreach (BlockPart bp in blockParts)
                bp.DestroyAnim(resetFromFieldArrayNeeded);

            this.FadeState = global::FadeState.Out;
        }

        public void FadeOut()
        {
            foreach (BlockPart bp in blockParts)
                bp.FadeOut();
            this.FadeState = global::FadeState.Out;
        }

        public void FadeIn()
        {
            foreach (BlockPart bp in blockParts)
                bp.FadeIn();
            this.FadeState = global::FadeState.In;
        }


        /// <summary>
        /// Возвращает самый нижний уровень блока относительно локальных координат
        /// </summary>
        public BlockPart GetLowestBlockPart()
        {
            // Compares local offsets, not global indices. The first part with the minimum y wins
            // ties, and an empty array returns null.
            int lowest = int.MaxValue;
            BlockPart resBp = null;
            foreach (BlockPart bp in blockParts)
                if (bp.IndexOffset.y < lowest)
                {
                    lowest = bp.IndexOffset.y;
                    resBp = bp;
                }

            return resBp;
        }

        /// <summary>
        /// First finds the minimum offset y, then collects every part on that layer. An empty array
        /// gives an empty list.
        /// </summary>
        public List<BlockPart> GetLowestBlockParts()
        {
            List<BlockPart> bps = new List<BlockPart>();
            int lowest = int.MaxValue;
            
            foreach (BlockPart bp in blockParts)
                if (bp.IndexOffset.y < lowest)
                {
                    lowest = bp.IndexOffset.y;
                   
                }

            foreach(BlockPart bp in blockParts)
            {
                if (bp.IndexOffset.y == lowest)
                {
                    bps.Add(bp);
                    
                }
            }

            return bps;
        }

        

        /// <summary>
        /// Возвращает самый верхний уровень блока относительно локальных координат
        /// </summary>
        public BlockPart GetHighestBlockPart()
        {
            // Skips destroyed (null) slots, unlike GetLowestBlockPart. It returns null when no
            // live part remains.
            int highest = int.MinValue;
            BlockPart resBp = null;
            foreach (BlockPart bp in blockParts)
            {
                if (bp == null) continue;
                if (bp.IndexOffset.y > highest)
                {
                    highest = bp.IndexOffset.y;
                    resBp = bp;
                }
            }
            return resBp;
        }

        /// <summary>
        /// Проверяет хотя бы кусочек блока, что он находится выше LevelConfig.Height
        /// </summary>
        public bool BlockIsAboveLimit
        {
            // Returns false when no part is left. Otherwise it compares the top part's global y
            // with Height, e.g. with Height 10 a top part at y 10 counts as above the limit.
            get
            {
                var bp = GetHighestBlockPart();

                if (bp != null)
                {                 
                    return bp.GetGlobalIndex().y >= GMI.LevelConfig.Height;
                }
                else return false;                 

            }

        }

        //Возвращает кусочки блока, которые находятся выше LevelConfig.Height
        public List<BlockPart> GetAboveHeightBlockParts()
        {
            // Together with GetBelowHeightBlockParts, this splits the parts at LevelConfig.Height:
            // a part at y equal to Height goes here, and one at y below Height goes to the other
            // list.
            List<BlockPart> res = new List<BlockPart>();
            foreach (BlockPart bp in blockParts)
            {
                if (bp.GetGlobalIndex().y >= GMI.LevelConfig.Height)
                {
                    res.Add(bp);  
                }
            }
            return res;
        }

        public List<BlockPart> GetBelowHeightBlockParts()
        {
            List<BlockPart> res = new List<BlockPart>();
            foreach (BlockPart bp in blockParts)
            {
                if (bp.GetGlobalIndex().y < GMI.LevelConfig.Height)
                {
                    res.Add(bp);                 
                }
                    
            }
            return res;
        }


        //возвращает, проходят ли все кусочки блока за-сдвиг и вращение
        public bool BlockCanBeMoved(V3Int movingIndexShift)
        {
            // Every part is tested against the block's current fieldIndex, and an empty array
            // returns true. A zero shift tests the current placement, which is how RotateBlock
            // checks a rotated shape in place.
            foreach (BlockPart bp in blockParts)
            {                
                if (!bp.CanBeMoved(movingIndexShift, fieldIndex)) return false;
            }
            return true;
        }

        /// <summary>
        /// Возвращает true если хотя бы один BlockPart уже уничтожен (null)
        /// </summary>
        public bool HasBrokenBlockParts()
        {
            // The lambda uses Unity's overloaded ==, so parts whose GameObjects were destroyed
            // also count as null.
            return blockParts.Any(part => part == null);
        }


        public bool DestroyAnimStarted() {
            // True as soon as any one part has started its destroy animation.
            return blockParts.Any(bp => bp.DestroyAnimStarted);        
                        
        }
    
        
        /// <summary>
        /// Choose-menu blocks spin around centerOfBlock's up axis. Multiplying by deltaTime keeps
        /// the speed in degrees per second regardless of frame rate.
        /// </summary>
        private void Update()
        {
            //Отвечает за анимацию блоков внутри Menu
            if (isChooseMenuBlock)
                gameObject.transform.RotateAround(centerOfBlock.transform.position, centerOfBlock.transform.up, GMI.chooseMenuSetting.BlockRotationSpeedInMenu * Time.deltaTime);

        }


        /// <summary>
        /// This and the methods below forward UI control events to the matching GameManager
        /// methods, so the block itself holds no input logic.
        /// </summary>
        public void RotXPositiveBtn()
        {
            GMI.RotXPositiveBtn();
        }

        public void RotXNegativeBtn()
        {
            GMI.RotXNegativeBtn();
        }

        public void RotYPositiveBtn()
        {
            GMI.RotYPositiveBtn();
        }

        public void RotYNegativeBtn()
        {
            GMI.RotYNegativeBtn();
        }

        public void RotZPositiveBtn()
        {
            GMI.RotZPositiveBtn();
        }

        public void RotZNegativeBtn()
        {
            GMI.RotZNegativeBtn();
        }

        public void MoveFrontBtn()
        {
            GMI.MoveFrontBtn();
        }

        public void MoveBackBtn()
        {
            GMI.MoveBackBtn();
        }

        public void MoveRightBtn()
        {
            GMI.MoveRightBtn();
        }

        public void MoveLeftBtn()
        {
            GMI.MoveLeftBtn();
        }
    }
}
