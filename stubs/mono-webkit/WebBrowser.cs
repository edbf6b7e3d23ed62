// Stand-in for the browser engine that IE is on Windows.
namespace Mono.WebKit { }
