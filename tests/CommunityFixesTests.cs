/*
 * Checks two KSPCommunityFixes helpers from outside. The first is FieldData's classification of
 * field types and its text round trip of values. The second is
 * Part.FindModulesImplementingReadOnly's filtering of modules by interface.
 */
using System.Collections.Generic;
using KSPCommunityFixes;
using KSPCommunityFixes.Modding;
using UnityEngine;
using Xunit;

namespace Refit.Tests
{
    public class CommunityFixesTests
    {
        [Fact]
        public void FieldDataReadsAndWritesThroughTheStockHelpers()
        {
            Assert.Equal(DataType.Value, FieldData.ValueDataType(typeof(Vector3)));
            // The input has a space and a negative component. Writing it back gives "1.5,-2,3", so
            // the space is dropped and whole floats lose their decimals.
            Vector3 vector = (Vector3)FieldData.ReadValue("1.5, -2,3", DataType.Value, typeof(Vector3));
            Assert.Equal("1.5,-2,3", FieldData.WriteValue(vector, DataType.Value));
            Assert.Equal(42, FieldData.ReadValue("42", DataType.Value, typeof(int)));
            Assert.Equal("42", FieldData.WriteValue(42, DataType.Value));
            // Enums are read ignoring case.
            Assert.Equal(GameScenes.FLIGHT, FieldData.ReadValue("flight", DataType.Value, typeof(GameScenes)));
            // Unparseable text yields null rather than an exception. "1,2" below fails because a
            // Vector3 needs three parts.
            Assert.Null(FieldData.ReadValue("forty", DataType.Value, typeof(int)));
            Assert.Null(FieldData.ReadValue("1,2", DataType.Value, typeof(Vector3)));
            Assert.Equal(DataType.Unsupported, FieldData.ValueDataType(typeof(List<int>)));
            // An Unsupported type gives null in both directions, whatever the input.
            Assert.Null(FieldData.ReadValue("1", DataType.Unsupported, typeof(List<int>)));
            Assert.Null(FieldData.WriteValue(new List<int>(), DataType.Unsupported));
        }

        private interface IMarked { }
        private sealed class Marked : PartModule, IMarked { }

        [Fact]
        public void FindModulesImplementingReadOnlyFindsOnlyImplementersInOrder()
        {
            PartModule first = new Marked(), second = new Marked();
            Part part = new Part();
            part.Modules.AddRange(new[] { first, new ModuleReactionWheel(), second, new PartModule() });
            // Implementers come back in module order, with the wheel between them and the plain
            // PartModule skipped.
            Assert.Equal(new[] { first, second }, part.FindModulesImplementingReadOnly<IMarked>());
            Assert.Empty(((Part)null).FindModulesImplementingReadOnly<IMarked>());
        }
    }
}
