/*
 * Defines one empty class with no fields, methods or base type.
 */
using SmartLocalization;



public class FakeTranslate {}
