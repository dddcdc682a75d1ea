// Stand-in for Abderaware.Net.Mime: the sub-parts of a multipart part.
using System.Collections.Generic;

namespace Abderaware.Net.Mime
{
	public class PartCollection : List<Part>
	{
	}
}
