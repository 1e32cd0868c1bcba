/*
 * Gives a view of the blocks in a HWSystemSpecification. Enumeration yields, for each block with
 * at least one used channel, the decorator that the parent HWSysSpec keeps for the block's
 * StructureItem. Count is always 0, Contains is always false and both move methods return at once,
 * so the collection only reports through enumeration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using torneTec.HostCoreServer.SystemConfiguration;
using torneTec.HostCoreServer.HWSystem.Configuration;
using torneTec.HostCoreServer.HWSystem.Legacy;

namespace torneTec.HostCoreServer.HWSystem.PSSC
{
    internal class LegacyHWConfigCollection : IHWConfigCollection
    {
        public event EventHandler<BlocksMovedEventArgs> BlocksMoved;

        HWSysSpec parent;
        HWSystemSpecification sysSpec;

        internal LegacyHWConfigCollection(HWSystemSpecification sysSpec, HWSysSpec parent)
        {
            this.sysSpec = sysSpec;
            this.parent = parent;
        }
        public int Count
        {
            get { return 0; }
        }

        public bool Contains(IBlock item)
        {
            return false;
        }

        public IEnumerator GetEnumerator()
        {
            // Blocks with no used channel are skipped, and so are blocks whose tree item at their
            // module position is not a StructureItem.
            foreach (BlockWrapper b in sysSpec)
            {
                if (IsBlockSelected(b))
                {
                    StructureItem si = sysSpec.GetTreeItem(b.ModulePosition) as StructureItem;
                    if (si != null)
                    {
                        yield return parent.decorators.Get(si);
                    }
                }
            }
        }

        public void MoveBlock(IBlock block, IBlock follower)
        {
            return;
        }

        public void MoveBlocks(IEnumerable<IBlock> blocks, IBlock follower)
        {
            return;
        }

        /// <summary>
        /// ORs IsUsed over every sub-block; a block with no sub-blocks is not selected.
        /// </summary>
        private static bool IsBlockSelected(BlockWrapper block)
        {
            bool selected = false;
            foreach (IChannel channel in block.SubBlocks)
            {
                selected = selected || channel.IsUsed;
            }
            return selected;
        }


    }
}
