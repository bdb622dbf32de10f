using GameControl;
using DG.Tweening;
using UnityEngine;

namespace Blocks
{
    /// <summary>
    /// One cube of a block. Its cell in the field is Block.FieldIndex + IndexOffset; while the block
    /// stands there, GameManager.FieldArr[x, y, z] (x = floor row, y = layer, z = floor column) holds it.
    /// </summary>
    public class BlockPart : MonoBehaviour
    {
        [SerializeField] private V3Int indexOffset; //cell of this cube inside its block
        [SerializeField] private Block block;       //block this cube belongs to

        [SerializeField] private float fadeDuration = 0.5f;

        public V3Int IndexOffset { get => indexOffset; set => indexOffset = value; }
        public Block Block { get => block; set => block = value; }

        public bool DestroyAnimStarted { get; private set; }

        private GameManager GMI => GameManager.Instance;

        #region Field array

        public V3Int GetGlobalIndex()
        {
            return Block.FieldIndex + IndexOffset;
        }

        public bool IndexIsInsideArray()
        {
            return IsInsideArray(GetGlobalIndex());
        }

        private bool IsInsideArray(V3Int index)
        {
            CellStructure[,,] fieldArr = GMI.FieldArr;
            return index.x >= 0 && index.x < fieldArr.GetLength(0)
                && index.y >= 0 && index.y < fieldArr.GetLength(1)
                && index.z >= 0 && index.z < fieldArr.GetLength(2);
        }

        /// <summary>
        /// The cell at index, or null for a floor hole or an index outside the field.
        /// </summary>
        private CellStructure GetCellStructure(V3Int index)
        {
            return IsInsideArray(index) ? GMI.FieldArr[index.x, index.y, index.z] : null;
        }

        /// <summary>
        /// True if this cube, with its block at blockFieldIndex moved by shift, lands on a cell of the
        /// field that is empty or held by its own block.
        /// </summary>
        public bool CanBeMoved(V3Int shift, V3Int blockFieldIndex)
        {
            CellStructure cell = GetCellStructure(blockFieldIndex + IndexOffset + shift);
            if (cell == null) return false;
            BlockPart holder = cell.GetCell();
            return holder == null || holder.Block == Block;
        }

        public bool CouldBeWritedIntoFieldArr(V3Int fieldIndex)
        {
            return CanBeMoved(new V3Int(0, 0, 0), fieldIndex);
        }

        public void WriteBlockPartIntoFieldArr(V3Int fieldIndex)
        {
            CellStructure cell = GetCellStructure(fieldIndex + IndexOffset);
            if (cell != null) cell.Part = this;
        }

        /// <summary>
        /// Empties this cube's cell for its block at fieldIndex, if the cell still holds this cube.
        /// </summary>
        public void ResetBlockPartFromFieldArr(V3Int fieldIndex)
        {
            CellStructure cell = GetCellStructure(fieldIndex + IndexOffset);
            if (cell != null && cell.Part == this) cell.Part = null;
        }

        #endregion

        #region Neighbours

        // +x is right, +z forward, +y up.
        public BlockPart GetRightNeighbour() => GetNeighbour(new V3Int(1, 0, 0));
        public BlockPart GetLeftNeighbour() => GetNeighbour(new V3Int(-1, 0, 0));
        public BlockPart GetForwardNeighbour() => GetNeighbour(new V3Int(0, 0, 1));
        public BlockPart GetBackNeighbour() => GetNeighbour(new V3Int(0, 0, -1));
        public BlockPart GetUpNeighbour() => GetNeighbour(new V3Int(0, 1, 0));
        public BlockPart GetDownNeighbour() => GetNeighbour(new V3Int(0, -1, 0));

        /// <summary>
        /// The cube of another block in the next cell that way; null if that cell is empty, a hole,
        /// outside the field or holds a cube of this cube's own block.
        /// </summary>
        private BlockPart GetNeighbour(V3Int direction)
        {
            CellStructure cell = GetCellStructure(GetGlobalIndex() + direction);
            BlockPart neighbour = cell != null ? cell.GetCell() : null;
            return neighbour != null && neighbour.Block != Block ? neighbour : null;
        }

        #endregion

        #region Rotation & position

        /// <summary>
        /// Turns IndexOffset 90 degrees about the axis set in rotationType; the sign of that value is
        /// the direction, as Unity turns by +90 or -90 degrees about x, y or z.
        /// </summary>
        public void RotateBlockPartIndex(V3Int rotationType)
        {
            V3Int o = IndexOffset;
            if (rotationType.x != 0)
            {
                int s = System.Math.Sign(rotationType.x);
                IndexOffset = new V3Int(o.x, -s * o.z, s * o.y);
            }
            else if (rotationType.y != 0)
            {
                int s = System.Math.Sign(rotationType.y);
                IndexOffset = new V3Int(s * o.z, o.y, -s * o.x);
            }
            else if (rotationType.z != 0)
            {
                int s = System.Math.Sign(rotationType.z);
                IndexOffset = new V3Int(-s * o.y, s * o.x, o.z);
            }
        }

        public void PutBlockPartIntoIndexPosition()
        {
            transform.localPosition = IndexOffset.ToVector3() * GMI.BlockPartScaleFactor;
        }

        /// <summary>
        /// Moves the cube to its IndexOffset position over duration seconds.
        /// </summary>
        public void PutBlockDOTWEEN(float duration)
        {
            Vector3 from = transform.localPosition;
            Vector3 to = IndexOffset.ToVector3() * GMI.BlockPartScaleFactor;
            float t = 0;
            DOTween.To(() => t, value =>
            {
                t = value;
                if (this != null) transform.localPosition = Vector3.Lerp(from, to, value);
            }, 1f, duration);
        }

        #endregion

        #region Look

        /// <summary>
        /// Hides this cube if it stands in the same cell as other (the shadow under the real block).
        /// </summary>
        public bool TurnOffMeshRendererIfIntersectedWith(BlockPart other)
        {
            if (GetGlobalIndex() != other.GetGlobalIndex()) return false;
            EnableMeshRenderer(false);
            return true;
        }

        public void EnableMeshRenderer(bool value)
        {
            GetComponent<MeshRenderer>().enabled = value;
        }

        public void EnableCollider(bool value)
        {
            // Only cubes of a spawned block get a collider (BtnSpawnScript).
            Collider partCollider = GetComponent<Collider>();
            if (partCollider != null) partCollider.enabled = value;
        }

        public void PaintBlockPart(Material material)
        {
            GetComponent<MeshRenderer>().material = material;
        }

        /// <summary>
        /// Flashes the cube to AnimationsSetting.destroyColor, bounces it and shrinks it away, then
        /// destroys it. With resetFromFieldArrayNeeded its cell is emptied at once.
        /// </summary>
        public void DestroyAnim(bool resetFromFieldArrayNeeded = false)
        {
            if (DestroyAnimStarted) return;
            DestroyAnimStarted = true;

            if (resetFromFieldArrayNeeded) ResetBlockPartFromFieldArr(Block.FieldIndex);

            AnimationsSetting anSet = GMI.animationsSetting;
            float half = anSet.TimeForDestroy / 2;
            // Reading MeshRenderer.material gives this cube its own copy, so other cubes keep their colour.
            GetComponent<MeshRenderer>().material.DOColor(anSet.destroyColor, half);
            DOTween.Sequence()
                .Append(transform.DOScale(transform.localScale * 1.2f, half))
                .Append(transform.DOScale(Vector3.zero, half))
                .OnComplete(() =>
                {
                    if (this != null) Destroy(gameObject);
                });
        }

        public void FadeOut()
        {
            GetComponent<MeshRenderer>().material.DOFade(0f, fadeDuration);
        }

        public void FadeIn()
        {
            GetComponent<MeshRenderer>().material.DOFade(1f, fadeDuration);
        }

        #endregion
    }
}
