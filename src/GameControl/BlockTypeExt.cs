/*
 * Groups BlockType values into shared shape families. It also adds extension methods that test
 * whether a block or type belongs to a family, and that pick a block of a family from a set. Both
 * checks are linear scans over the given array, so an empty array matches nothing.
 */
using Blocks;
using System.Collections.Generic;

namespace GameControl
{
    public static class BlockTypeExt
    {
        /// <summary>
        /// readonly fixes only the array references; elements of these shared arrays can still be
        /// overwritten by any caller.
        /// </summary>
        public static readonly BlockType[] AllTShapes = {
            BlockType.T_shape_4,
            BlockType.T_shape_13,
            BlockType.T_shape_31,
            BlockType.T_shape_121
        };

        public static readonly BlockType[] AllLShapes = {
            BlockType.L_shape_13,
            BlockType.L_shape_31,
            BlockType.L_shape_112,
            BlockType.L_shape_211,
            BlockType.L_shape_left,
            BlockType.L_shape_right
        };

        /// <summary>
        /// Twenty-one values, including every T and L shape listed above.
        /// </summary>
        public static readonly BlockType[] AllShapes = {
            BlockType.I_shape_h1,
            BlockType.I_shape_h4,
            BlockType.L_shape_112,
            BlockType.L_shape_13,
            BlockType.L_shape_31,
            BlockType.L_shape_211,
            BlockType.S_shape_h1,
            BlockType.Z_shape_h1,
            BlockType.SZ_shape_h2,
            BlockType.SZ_shape_h3,
            BlockType.T_shape_121,
            BlockType.T_shape_13,
            BlockType.T_shape_4,
            BlockType.T_shape_31,
            BlockType.Square_22,
            BlockType.Square_4,
            BlockType.Tripod_13,
            BlockType.Tripod_31,
            BlockType.Single,
            BlockType.L_shape_left,
            BlockType.L_shape_right
        };

        /// <summary>
        /// The six AllLShapes values plus the S, Z and two SZ shapes, ten in all.
        /// </summary>
        public static readonly BlockType[] AllLZShapes = {
            BlockType.L_shape_13,
            BlockType.L_shape_31,
            BlockType.L_shape_112,
            BlockType.L_shape_211,
            BlockType.L_shape_left,
            BlockType.L_shape_right,
            BlockType.S_shape_h1,
            BlockType.Z_shape_h1,
            BlockType.SZ_shape_h2,
            BlockType.SZ_shape_h3
        };

        public static readonly BlockType[] Squares224 =
        {
            BlockType.Square_4,
            BlockType.Square_22
        };

        public static bool OneOfTheTypes(this Block block, BlockType[] blockTypes)
        {
            // Calling this on a null block throws a NullReferenceException when BlockType is read.
            return OneOfTheTypes(block.BlockType, blockTypes);
        }

        public static bool OneOfTheTypes(this BlockType type, BlockType[] blockTypes)
        {
            foreach (var blockType in blockTypes)
            {
                if (blockType == type)
                {
                    return true;
                }
            }
            return false;
        }

        public static Block GetAnyBlockOfType(this HashSet<Block> blockSet, BlockType[] blockTypes)
        {
            // Returns the first match in HashSet enumeration order, which is unspecified, or null
            // when nothing matches or the set is empty.
            foreach (var block in blockSet)
            {
                BlockType type = block.BlockType;
                foreach (var blockType in blockTypes)
                {
                    if (type == blockType)
                    {
                        return block;
                    }
                }
            }
            return null;
        }
    }
}
