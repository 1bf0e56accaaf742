-- Schema of the data server stand-in: what GraphicPlugin's MainForm queries.
CREATE TABLE object (
    object_id integer PRIMARY KEY,
    name text NOT NULL
);

CREATE TABLE detector (
    detector_id integer PRIMARY KEY,
    object_id integer NOT NULL REFERENCES object,
    name text NOT NULL,
    type integer NOT NULL,
    source_type integer NOT NULL DEFAULT 0,
    unit_name text NOT NULL DEFAULT ''
);

-- capture_datetime is UTC.
CREATE TABLE detector_data (
    detector_id integer NOT NULL REFERENCES detector,
    capture_datetime timestamp NOT NULL,
    value double precision NOT NULL
);

-- Readings of the given detectors between start_time and end_time (UTC), moved by time_zone
-- minutes to the object's local time, ordered by detector and time.
CREATE FUNCTION spObjectDetectorData(detector_ids integer[], start_time timestamp, end_time timestamp, time_zone integer, options text)
RETURNS TABLE (dt_id integer, dt_value double precision, capture_datetime timestamp)
LANGUAGE sql STABLE AS $$
    SELECT d.detector_id, d.value, d.capture_datetime + make_interval(mins => time_zone)
    FROM detector_data d
    WHERE d.detector_id = ANY (detector_ids) AND d.capture_datetime BETWEEN start_time AND end_time
    ORDER BY d.detector_id, d.capture_datetime
$$;
