// Stand-in for Abderaware.Net.Mime: placeholder.
namespace Abderaware.Net.Mime { }
