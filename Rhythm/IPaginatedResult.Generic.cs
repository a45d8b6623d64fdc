using System.Collections.Generic;

/// <summary>
/// A typed page of items; enumerating it walks the items.
/// </summary>
public interface IPaginatedResult<T> : IPaginatedResult, IEnumerable<T>
{
}
