/*
 * ExIProperty list that also acts as its own enumerator, with bulk AddRange and a DrawNext method.
 */
using System.Collections.Generic;

public interface IPropertiesContainer: ICollection<ExIProperty>,IList<ExIProperty>,IEnumerator<ExIProperty>
{
      ICollection<ExIProperty> properties { get; }

      void AddRange(IEnumerable<ExIProperty> collection);

      ExIProperty DrawNext();
}
