// Stand-in for the SimpleJSON library: only a using directive names it.
namespace SimpleJSON { }
