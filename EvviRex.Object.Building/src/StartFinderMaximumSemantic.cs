/*
 * Chooses where to place a window of fixed width along a mapping zone so that it covers as much
 * disallowed length as possible. The constructor reads the zone's disallowed segments and gives up
 * if there are none or all are wider than the width. Otherwise it tries every run of consecutive
 * segments against the gaps around it and keeps the best run. Start and Success are set only when
 * that best total is positive. The buffer and length fields are scratch state that
 * FindOptimalStartInSegment fills before each CheckSemanticSegment call.
 */
using System;
using System.Collections.Generic;

namespace EvviRex.Object.Building;

public class StartFinderMaximumSemantic
{
    private readonly float _width;
    private readonly float _sideBuffer;
    private readonly List<MappingZoneSegment> _disallowedSegments;
    private const float EPS = 0.000001f;

    private float _bestStart;
    private float _bestSemanticLength;
    private float _semanticLength;
    private float _startBuffer;
    private float _endBuffer;

    public float Start { get; private set; }
    public bool Success { get; private set; }

    public StartFinderMaximumSemantic(MappingZone mappingZone, float width, float sideBuffer = 0.0f)
    {
        _disallowedSegments = mappingZone.GetDisallowedSegments();
        _width = width;
        _sideBuffer = sideBuffer;

        if (CheckMappingZoneSuitable())
        {
            FindOptimalStart();
        }
    }

    private void CheckBestSegmentValid()
    {
        if (_bestSemanticLength > 0f)
        {
            Start = _bestStart;
            Success = true;
        }
    }

    private void FindOptimalStart()
    {
        for (var i = 0; i < _disallowedSegments.Count; i++)
        {
            FindOptimalStartInSegment(i);
        }

        CheckBestSegmentValid();
    }

    private float GetStartBuffer(int index)
    {
        // Gap before the segment, measured from 0 for the first segment and from the previous
        // segment's end otherwise.
        return index == 0 ? _disallowedSegments[index].Start : _disallowedSegments[index].Start - _disallowedSegments[index - 1].End;
    }

    private float GetEndBuffer(int index)
    {
        // Gap after the segment, measured up to 1 for the last segment and up to the next
        // segment's start otherwise.
        return index == _disallowedSegments.Count - 1 ? 1 - _disallowedSegments[index].End : _disallowedSegments[index + 1].Start - _disallowedSegments[index].End;
    }

    private void FindOptimalStartInSegment(int index)
    {
        _startBuffer = GetStartBuffer(index);
        _endBuffer = GetEndBuffer(index);
        _semanticLength = _disallowedSegments[index].Length();
        CheckSemanticSegment(_disallowedSegments[index]);

        // Extends the run to segment i. The semantic length sums only the segments, while the span
        // also covers the gaps between them, and the end buffer becomes the gap after i.
        for (int i = index + 1; i < _disallowedSegments.Count; i++)
        {
            _endBuffer = GetEndBuffer(i);
            _semanticLength += _disallowedSegments[i].Length();
            MappingZoneSegment extrudedSegment = new MappingZoneSegment(_disallowedSegments[index].Start, _disallowedSegments[i].End);
            CheckSemanticSegment(extrudedSegment);
        }
    }

    private void CheckSemanticSegment(MappingZoneSegment segment)
    {
        // The strict comparison keeps the earliest run when totals tie.
        if (IsValidSemanticSegment(segment) && _semanticLength > _bestSemanticLength)
        {
            _bestSemanticLength = _semanticLength;
            _bestStart = GetSemanticSegmentStart(segment);
        }
    }

    private bool CheckMappingZoneSuitable()
    {
        return _disallowedSegments.Count != 0 && GetMinimumDisallowedSegmentLength() <= _width;
    }

    private float GetMinimumDisallowedSegmentLength()
    {
        float minimum = float.MaxValue;
        foreach (MappingZoneSegment segment in _disallowedSegments)
        {
            float length = segment.Length();
            if (length < minimum)
            {
                minimum = length;
            }
        }

        return minimum;
    }

    private bool IsValidSemanticSegment(MappingZoneSegment segment)
    {
        float segmentLength = segment.Length();
        // The span must be shorter than the width, with EPS tolerance, and the span plus both gaps
        // must hold the width plus a side buffer on each side.
        return segmentLength - EPS < _width && segmentLength + _startBuffer + _endBuffer >= _width && _width + 2 * _sideBuffer <= segmentLength + _startBuffer + _endBuffer;
    }

    private float GetSemanticSegmentStart(MappingZoneSegment segment)
    {
        // Rest is the part of the width the span leaves over. For span [0.4, 0.6] and width 0.5,
        // rest is 0.3. A start gap of 0.1 puts the window at 0.3; gaps of 0.2 and 0.05 give 0.15,
        // ending at 0.65; larger gaps centre it at 0.25.
        float rest = _width - segment.Length();
        if (_startBuffer < 0.5 * rest)
        {
            return segment.Start - _startBuffer;
        }

        if (_endBuffer < 0.5 * rest)
        {
            return segment.Start - rest + _endBuffer;
        }

        return segment.Start - 0.5f * rest;
    }
}
