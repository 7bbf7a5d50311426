/*
 * Checks three shared utilities: SnowFlakeUtil.GetId for unique, growing ids under concurrent
 * callers, DeepCloneByEmit for copying an object graph with its back-references and private
 * arrays, and ObjectCopyUtil.CopyFrom for copying properties between two types.
 */
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.Common.SnowFlake;

namespace Common.Tests
{
    public class SnowFlakeAndCopyTests
    {
        [Fact]
        public void Snowflake_ids_are_unique_and_increasing_across_threads()
        {
            var ids = new System.Collections.Concurrent.ConcurrentBag<long>();
            // Four parallel workers draw 5000 ids each, 20000 in all. They add at the same time,
            // so a ConcurrentBag holds the ids, and any duplicate makes Distinct shorter than
            // Count.
            Parallel.For(0, 4, _ => { for (var i = 0; i < 5000; i++) ids.Add(SnowFlakeUtil.GetId()); });
            Assert.Equal(ids.Count, ids.Distinct().Count());
            var a = SnowFlakeUtil.GetId();
            var b = SnowFlakeUtil.GetId();
            Assert.True(b > a && a > 0);
        }

        private class Node
        {
            public string Name { get; set; }
            public List<Node> Children { get; set; } = new();
            public Node Parent { get; set; }
            private int[] _marks = { 1, 2 };
            public int[] Marks => _marks;
        }

        [Fact]
        public void Deep_clone_copies_the_graph_and_keeps_cycles()
        {
            var root = new Node { Name = "root" };
            root.Children.Add(new Node { Name = "child", Parent = root });
            var copy = root.DeepCloneByEmit();
            Assert.NotSame(root, copy);
            Assert.NotSame(root.Children[0], copy.Children[0]);
            // The copied child's Parent is the copied root itself, so the cycle is rebuilt inside
            // the copy and does not lead back to the original.
            Assert.Same(copy, copy.Children[0].Parent);
            // _marks is private and has no setter, yet the copy still gets its own array.
            Assert.NotSame(root.Marks, copy.Marks);
            copy.Children[0].Name = "changed";
            Assert.Equal("child", root.Children[0].Name);
            Assert.True(ObjectCopyUtil.AreEqual(root.Children[0].Name, "child"));
        }

        private class From { public int Id { get; set; } public string Name { get; set; } public long Other { get; set; } }
        private class To { public int Id { get; set; } public string Name { get; set; } public int Other { get; set; } }

        [Fact]
        public void CopyFrom_copies_matching_properties_only()
        {
            var to = ObjectCopyUtil.CopyFrom<From, To>(new From { Id = 3, Name = "n", Other = 9 });
            Assert.Equal(3, to.Id);
            Assert.Equal("n", to.Name);
            // Other is long on From and int on To, so it is not copied and keeps its default 0.
            Assert.Equal(0, to.Other);
        }
    }
}
