/*
 * Checks which board PsscComparer puts each module position under, and the dummy board it builds
 * when that board is missing; the fixtures span three layers with control, SC and power boards.
 */
using torneTec.HostCoreServer.HWSystem.Frame;
using torneTec.HostCoreServer.HWSystem.PSSC;
using torneTec.HostCoreServer.HWSystem.RapidProPlugin;
using Xunit;

namespace torneTec.HostCoreServer.Tests
{
    public class PsscComparerTests
    {
        /// <summary>
        /// Fixes the first two coordinates at 1, so fixtures differ only in layer, board, slot, ds
        /// and type.
        /// </summary>
        private static ModulePosition At(uint layer, uint board, uint slot, uint ds, string type) => new ModulePosition(1, 1, layer, board, slot, ds, type);

        private readonly PsscComparer comparer = new PsscComparer();
        private readonly ModulePosition control = At(1, 1, 0, 1601, "Board");
        private readonly ModulePosition scBoard = At(1, 2, 0, 1621, "Board");
        private readonly ModulePosition scBoard2 = At(2, 1, 0, 1621, "Board");
        private readonly ModulePosition powerBoard = At(3, 1, 0, 1651, "Board");
        private readonly ModulePosition mc = At(1, 1, 9, 1552, "MC");
        private readonly ModulePosition multiUnitSc = At(1, 1, 1, 2101, "SC");
        /// <summary>
        /// This RapidProPosition SC goes under the 1621 board scBoard, whereas the plain
        /// multiUnitSc goes under control.
        /// </summary>
        private readonly ModulePosition singleUnitSc = new RapidProPosition(1, 1, 1, 2, 2, 2101, "SC", true);
        private readonly ModulePosition layer2Sc = At(2, 1, 1, 2101, "SC");
        private readonly ModulePosition ps = At(3, 1, 1, 2302, "PS");

        /// <summary>
        /// Expected child lists follow this order, for example mc before multiUnitSc.
        /// </summary>
        private ModulePosition[] All => new[] { control, scBoard, scBoard2, powerBoard, mc, multiUnitSc, singleUnitSc, layer2Sc, ps };

        [Fact]
        public void ModulesSitUnderTheBoardTheirKindAndLayerSay()
        {
            Assert.Equal(new[] { mc, multiUnitSc }, comparer.GetDirectSubelements(All, control));
            Assert.Equal(new[] { singleUnitSc }, comparer.GetDirectSubelements(All, scBoard));
            Assert.Equal(new[] { layer2Sc }, comparer.GetDirectSubelements(All, scBoard2));
            Assert.Equal(new[] { ps }, comparer.GetDirectSubelements(All, powerBoard));

            Assert.Equal(control, comparer.GetParent(All, multiUnitSc));
            Assert.Equal(scBoard, comparer.GetParent(All, singleUnitSc));
            Assert.Equal(powerBoard, comparer.GetParent(All, ps));
        }

        [Fact]
        public void AModuleWithoutItsBoardGetsADummyBoardOfItsKind()
        {
            Assert.Null(comparer.GetParent(new[] { control }, ps));
            // With no matching board, ps gets a dummy that keeps its layer 3, sets board and slot
            // to 0 and takes 1651, the number of powerBoard.
            Assert.Equal(new ModulePosition(1, 1, 3, 0, 0, 1651, "Board"), comparer.GetParentOrDummy(new[] { control }, ps));
            Assert.Equal(new ModulePosition(1, 1, 1, 0, 0, 1621, "Board"), comparer.GetParentOrDummy(new[] { control }, singleUnitSc));
            // No dummy is made when the parent exists; control itself comes back.
            Assert.Equal(control, comparer.GetParentOrDummy(new[] { control }, multiUnitSc));
        }
    }
}
