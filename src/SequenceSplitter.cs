/// <summary>
/// Splits a sequence lazily into runs of consecutive items. Each item joins the current run while
/// predicate(previous, current) holds.
/// </summary>
public static class SequenceSplitter {
    public static System.Collections.Generic.IEnumerable<System.Collections.Generic.IEnumerable<T>> GroupConsecutive<T>(
        this                                                                                            System.Collections.Generic.IEnumerable<T> source, System.Func<T, T, bool> predicate) {

        using (var enumerator = source.GetEnumerator()) {
            // An empty source yields no groups.
            if (enumerator.MoveNext()) {
                var group = new System.Collections.Generic.List<T> { enumerator.Current };
                var previous = enumerator.Current;

                while (enumerator.MoveNext()) {
                    // Compares each item with the one just before it, not with the run's first
                    // item. For example, with (a,b)=>b==a+1, the input 1,2,3,5,6 gives [1,2,3] and
                    // [5,6].
                    if (predicate(previous, enumerator.Current))
                        group.Add(enumerator.Current);
                    else {
                        yield return group;
                        group = new System.Collections.Generic.List<T> { enumerator.Current };
                    }
                    previous = enumerator.Current;
                }

                // Emits the last run, which always holds at least one item.
                yield return group;
            }
        }
    }
}// class
