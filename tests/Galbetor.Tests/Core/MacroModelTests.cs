using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Galbetor.Database;
using Galbetor.Database.Macro;
using Galbetor.Database.Macro.Interface;
using LiteDB;
using Xunit;

namespace Galbetor.Tests.Core
{
    /// <summary>
    /// Equality rules of macro steps and sequences, and persistence of models through BaseModel's operations.
    /// </summary>
    public class MacroModelTests
    {
        [Theory]
        [InlineData(100u, 110u, true)]
        [InlineData(110u, 100u, true)]
        [InlineData(100u, 111u, false)]
        [InlineData(5u, 200u, false)]
        public void IntervalsMatchWithinTen(uint a, uint b, bool equal)
        {
            Assert.Equal(equal, new MacroIntervalAction { Interval = a }.Equals(new MacroIntervalAction { Interval = b }));
        }

        [Fact]
        public void StepsMatchByKindAndCode()
        {
            var pressA = new MacroPressKeyboardAction { Scancode = new byte[] { 0x1E } };
            Assert.True(pressA.Equals(new MacroPressKeyboardAction { Scancode = new byte[] { 0x1E } }));
            Assert.False(pressA.Equals(new MacroReleaseKeyboardAction { Scancode = new byte[] { 0x1E } }));
            Assert.False(pressA.Equals(new MacroPressKeyboardAction { Scancode = new byte[] { 0x1F } }));

            Assert.True(new MacroPressMouseButtonAction { Scancode = MouseButton.Left }.Equals(new MacroPressMouseButtonAction { Scancode = MouseButton.Left }));
            Assert.False(new MacroPressMouseButtonAction { Scancode = MouseButton.Left }.Equals(new MacroReleaseMouseButtonAction { Scancode = MouseButton.Left }));
            Assert.True(new MacroMouseWheelUpAction { Scancode = MouseButton.Left }.Equals(new MacroMouseWheelUpAction { Scancode = MouseButton.Right }));
            Assert.False(new MacroMouseWheelUpAction().Equals(new MacroMouseWheelDownAction()));
        }

        [Fact]
        public void SequencesCompareStepByStep()
        {
            var model = new MacroModel
            {
                Name = "a",
                MacroActionSequence = new List<IMacroAction> { new MacroPressKeyboardAction { Scancode = new byte[] { 0x1E } }, new MacroIntervalAction { Interval = 50 } }
            };
            Assert.True(model.Equals(new List<IMacroAction> { new MacroPressKeyboardAction { Scancode = new byte[] { 0x1E } }, new MacroIntervalAction { Interval = 58 } }));
            Assert.False(model.Equals(new List<IMacroAction> { new MacroIntervalAction { Interval = 50 }, new MacroPressKeyboardAction { Scancode = new byte[] { 0x1E } } }));
            Assert.False(model.Equals(new List<IMacroAction> { new MacroPressKeyboardAction { Scancode = new byte[] { 0x1E } } }));
        }

        [Fact]
        public void ModelIsStoredUpdatedAndDeletedThroughItsOperations()
        {
            using var db = new LiteDatabase(new MemoryStream());
            var collection = db.GetCollection<MacroModel>();
            var model = new MacroModel
            {
                Name = "m",
                MacroActionSequence = new List<IMacroAction> { new MacroPressMouseButtonAction { Scancode = MouseButton.Right }, new MacroIntervalAction { Interval = 30 } }
            };
            collection.EnableOpeartion(model);
            Assert.True(model.Upsert());

            var loaded = collection.FindAll().Single();
            Assert.Equal("m", loaded.Name);
            Assert.True(loaded.Equals(model.MacroActionSequence));
            Assert.IsType<MacroPressMouseButtonAction>(loaded.MacroActionSequence[0]);

            model.Name = "renamed";
            Assert.True(model.Updata());
            Assert.Equal("renamed", collection.FindById(model.Id).Name);

            Assert.True(model.Delete());
            Assert.Equal(0, collection.Count());

            BaseModel.DisableOpeartion(model);
            Assert.Null(model.Upsert);
        }
    }
}
