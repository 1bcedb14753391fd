using Geometry;

namespace ElbeRel.Consolidado;

/// <summary>The geometry one operation produces for a shared input set.</summary>
public enum ConsolidadoOp { Consolidate, OverlapLfo3, ExactlyOneLfo4, Subtract, Inverse, FillGaps }
