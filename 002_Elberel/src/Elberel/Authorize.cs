/*
 * Declares an internal class with only an empty public constructor.
 */
namespace ElbeRel {
    class Authorize {
        public Authorize() { }
    }
}
