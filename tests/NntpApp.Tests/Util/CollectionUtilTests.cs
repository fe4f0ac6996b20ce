/*
 * Checks the FileDescription comparers and the util Map, Set and ListUtil helpers on small
 * hand-made lists.
 */
using System.Collections.Generic;
using NntpApp.par;
using NntpApp.util;
using Xunit;

namespace NntpApp.Tests
{
	public class CollectionUtilTests
	{
		private static FileDescription Desc(string name, long length)
		{
			FileDescription d = new FileDescription();
			d.FileName = name;
			d.FileLength = length;
			return d;
		}

		private static List<string> Names(List<FileDescription> list)
		{
			return list.ConvertAll(d => d.FileName);
		}

		[Fact]
		public void DelegateComparerSortsByFirstKeyThenSecond()
		{
			List<FileDescription> list = new List<FileDescription> { Desc("c", 10), Desc("b", 5), Desc("a", 10) };
			list.Sort(new FileDescription.SortFilesize());
			// SortFilesize orders by length, then by name: b (5) first, then a and c, both 10.
			Assert.Equal(new[] { "b", "a", "c" }, Names(list));
		}

		[Fact]
		public void DelegateComparerPutsNullKeysFirst()
		{
			List<FileDescription> list = new List<FileDescription> { Desc("b", 1), Desc(null, 1), Desc("a", 1) };
			list.Sort(new FileDescription.SortFilename());
			// A null name sorts before every other name.
			Assert.Equal(new[] { null, "a", "b" }, Names(list));
		}

		[Fact]
		public void MapGivesDefaultForMissingKeys()
		{
			Map<string, string> map = new Map<string, string>();
			map["a"] = "1";
			map["a"] = "2";
			Assert.Equal("2", map["a"]);
			// A missing key gives the type's default (null for strings, 0 for int), and Get(null)
			// gives null instead of throwing.
			Assert.Null(map["missing"]);
			Assert.Null(map.Get(null));
			Assert.Equal(0, new Map<string, int>()["x"]);
		}

		[Fact]
		public void SetKeepsEntriesOnceAndSortsThem()
		{
			// 563 and 119 appear twice but are kept once, so the set holds 3 entries.
			Set<int> set = new Set<int>(new[] { 563, 119, 563 });
			set.AddAll(new[] { 443, 119 });
			Assert.Equal(3, set.Count);
			Assert.Equal(new[] { 119, 443, 563 }, set.GetEntriesSortedList());
		}

		[Theory]
		[InlineData(0, 0)]
		[InlineData(2, 2)]
		[InlineData(10, 5)]
		public void FirstTakesAtMostCount(int count, int expected)
		{
			// A count above the list length returns the whole list, here 5.
			Assert.Equal(expected, ListUtil.First(count, new List<int> { 1, 2, 3, 4, 5 }).Count);
		}

		[Fact]
		public void SplitCutsIntoChunks()
		{
			// Five items in chunks of 2 give sizes 2, 2 and 1; the last chunk holds 5.
			List<List<long>> parts = ListUtil.Split(new List<long> { 1, 2, 3, 4, 5 }, 2);
			Assert.Equal(new[] { 2, 2, 1 }, parts.ConvertAll(p => p.Count));
			Assert.Equal(5L, parts[2][0]);
		}

		[Fact]
		public void RemoveAllRemoveDuplicatesJoinAndContainsAny()
		{
			List<string> list = new List<string> { "a", "b", "a", "c" };
			// RemoveAll drops every "a", not only the first.
			Assert.Equal(new[] { "b", "c" }, ListUtil.RemoveAll(list, new List<string> { "a" }));
			Assert.Equal(new[] { "a", "b", "c" }, ListUtil.RemoveDuplicates(list));
			Assert.Equal("a; b; a; c", ListUtil.Join(list, "; "));
			// Join keeps an empty entry, so the separator still comes before "x".
			Assert.Equal("|x", ListUtil.Join(new[] { "", "x" }, "|"));
			Assert.True(ListUtil.ContainsAny(list, s => s == "c"));
			Assert.False(ListUtil.ContainsAny(list, s => s == "d"));
		}
	}
}
