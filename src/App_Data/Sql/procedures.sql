-- Stored procedures the code calls (PL/pgSQL). The code calls them with CommandType.StoredProcedure,
-- which Npgsql sends as SELECT * FROM name(arg := value, ...): so they are functions, their
-- argument names and types are those of the C# parameters, and their OUT/INOUT arguments come back
-- as the result row. The copy procedures return p_err_code 0 on success; on an error they roll
-- their work back, log a warning and return 1 (2 when the report or its facility is missing).

-- ---------------------------------------------------------------------------------------------
-- Helpers for copying a facility's inventory between the master, the agency report copy (M_*)
-- and the facility report copy (P_*). Rows are copied table by table; each copied key is kept in
-- eltatra_id_map (kind = key column name, old id, new id), and a copied column whose name is the key
-- of an already copied table takes the new id of the row it pointed at.

CREATE FUNCTION eltatra_map_reset() RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    IF to_regclass('pg_temp.eltatra_id_map') IS NULL THEN
        CREATE TEMP TABLE eltatra_id_map (kind text, old_id integer, new_id integer);
    END IF;
    TRUNCATE eltatra_id_map;
END $$;

CREATE FUNCTION eltatra_cols(p_tbl text) RETURNS text[] LANGUAGE sql STABLE AS $$
    SELECT array_agg(attname::text ORDER BY attnum) FROM pg_attribute
     WHERE attrelid = to_regclass(lower(p_tbl)) AND attnum > 0 AND NOT attisdropped
$$;

-- The value of column p_col of source row s in the copy: p_set's "col=expression" when given,
-- the new id when the column is a mapped key, else the column itself (NULL when the source has none).
CREATE FUNCTION eltatra_expr(p_col text, p_src_cols text[], p_set text[]) RETURNS text LANGUAGE plpgsql AS $$
DECLARE
    v text;
    v_mapped boolean;
BEGIN
    FOREACH v IN ARRAY coalesce(p_set, '{}') LOOP
        IF lower(split_part(v, '=', 1)) = p_col THEN
            RETURN substr(v, length(split_part(v, '=', 1)) + 2);
        END IF;
    END LOOP;
    IF NOT p_col = ANY (p_src_cols) THEN
        RETURN NULL;
    END IF;
    EXECUTE 'SELECT EXISTS (SELECT 1 FROM eltatra_id_map WHERE kind = $1)' INTO v_mapped USING upper(p_col);
    IF v_mapped THEN
        RETURN format('coalesce((SELECT x.new_id FROM eltatra_id_map x WHERE x.kind = %L AND x.old_id = s.%s), s.%s)',
                      upper(p_col), p_col, p_col);
    END IF;
    RETURN 's.' || p_col;
END $$;

-- Copies the rows of p_src that belong to copied parents (p_parent: the parent's key column; or,
-- when NULL, the row whose key is p_id) into p_dst under new keys, optionally only those meeting
-- p_cond. Does nothing when either table does not exist.
CREATE FUNCTION eltatra_copy(p_src text, p_dst text, p_key text, p_parent text,
                             p_set text[] DEFAULT '{}', p_id integer DEFAULT NULL, p_cond text DEFAULT NULL)
RETURNS void LANGUAGE plpgsql AS $$
DECLARE
    v_src_cols text[] := eltatra_cols(p_src);
    v_dst_cols text[] := eltatra_cols(p_dst);
    v_where text;
    v_cols text := '';
    v_exprs text := '';
    v_col text;
    v_expr text;
BEGIN
    IF v_src_cols IS NULL OR v_dst_cols IS NULL THEN
        RETURN;
    END IF;
    v_where := CASE WHEN p_parent IS NULL THEN format('s.%s = %s', p_key, p_id)
                    ELSE format('s.%s IN (SELECT old_id FROM eltatra_id_map WHERE kind = %L)', p_parent, upper(p_parent)) END;
    IF p_cond IS NOT NULL THEN
        v_where := v_where || ' AND ' || p_cond;
    END IF;
    EXECUTE format('INSERT INTO eltatra_id_map SELECT %L, s.%s, nextval(%L) FROM %s s WHERE %s',
                   upper(p_key), p_key, pg_get_serial_sequence(lower(p_dst), lower(p_key)), p_src, v_where);
    FOREACH v_col IN ARRAY v_dst_cols LOOP
        IF v_col = lower(p_key) THEN
            v_expr := 'm.new_id';
        ELSE
            v_expr := eltatra_expr(v_col, v_src_cols, p_set);
        END IF;
        IF v_expr IS NOT NULL THEN
            v_cols := v_cols || CASE WHEN v_cols = '' THEN '' ELSE ', ' END || v_col;
            v_exprs := v_exprs || CASE WHEN v_exprs = '' THEN '' ELSE ', ' END || v_expr;
        END IF;
    END LOOP;
    EXECUTE format('INSERT INTO %s (%s) SELECT %s FROM %s s JOIN eltatra_id_map m ON m.kind = %L AND m.old_id = s.%s WHERE %s',
                   p_dst, v_cols, v_exprs, p_src, upper(p_key), p_key, v_where);
END $$;

-- Overwrites the rows of p_tbl that eltatra_id_map names as new ids of kind p_key with the columns
-- of the rows named as their old ids, leaving out p_skip.
CREATE FUNCTION eltatra_update(p_tbl text, p_key text, p_skip text[] DEFAULT '{}') RETURNS void LANGUAGE plpgsql AS $$
DECLARE
    v_cols text[] := eltatra_cols(p_tbl);
    v_set text := '';
    v_col text;
BEGIN
    FOREACH v_col IN ARRAY v_cols LOOP
        IF v_col <> lower(p_key) AND NOT v_col = ANY (SELECT lower(x) FROM unnest(p_skip) x) THEN
            v_set := v_set || CASE WHEN v_set = '' THEN '' ELSE ', ' END || v_col || ' = ' || eltatra_expr(v_col, v_cols, '{}');
        END IF;
    END LOOP;
    EXECUTE format('UPDATE %s d SET %s FROM %s s JOIN eltatra_id_map m ON m.kind = %L AND m.old_id = s.%s WHERE d.%s = m.new_id AND m.old_id <> m.new_id',
                   p_tbl, v_set, p_tbl, upper(p_key), p_key, p_key);
END $$;

-- The tables below a facility, parents first: (table without its M_/P_ prefix, key, parent key).
-- The four entities (control devices, release points, emission units, unit processes) carry a
-- MSTR_*_ID link to their master row.
CREATE FUNCTION eltatra_tree() RETURNS TABLE (tbl text, key text, parent text, entity boolean) LANGUAGE sql IMMUTABLE AS $$
    VALUES ('FAC_IDEN', 'FAC_IDEN_ID', 'FAC_SITE_ID', false),
           ('ALT_FAC_NAME', 'ALT_FAC_NAME_ID', 'FAC_SITE_ID', false),
           ('FAC_NAICS', 'FAC_NAICS_ID', 'FAC_SITE_ID', false),
           ('FAC_SITE_ADDR', 'FAC_SITE_ADDR_ID', 'FAC_SITE_ID', false),
           ('FAC_MAIL_ADDR', 'FAC_MAIL_ADDR_ID', 'FAC_SITE_ID', false),
           ('FAC_CNTCT', 'FAC_CNTCT_ID', 'FAC_SITE_ID', false),
           ('CNTCT_MTHD', 'CNTCT_MTHD_ID', 'FAC_CNTCT_ID', false),
           ('FAC_CSTM_FLD_VAL', 'FAC_CSTM_FLD_VAL_ID', 'FAC_SITE_ID', false),
           ('FAC_SITE_CMNT', 'FAC_SITE_CMNT_ID', 'FAC_SITE_ID', false),
           ('CTRL_DEVC', 'CTRL_DEVC_ID', 'FAC_SITE_ID', true),
           ('CTRL_DEVC_IDEN', 'CTRL_DEVC_IDEN_ID', 'CTRL_DEVC_ID', false),
           ('CTRL_DEVC_CMNT', 'CTRL_DEVC_CMNT_ID', 'CTRL_DEVC_ID', false),
           ('CTRL_DEVC_CSTM_FLD_VAL', 'CTRL_DEVC_CSTM_FLD_VAL_ID', 'CTRL_DEVC_ID', false),
           ('CTRL_DEVC_POLLUTANT', 'CTRL_DEVC_POLLUTANT_ID', 'CTRL_DEVC_ID', false),
           ('REL_PT', 'REL_PT_ID', 'FAC_SITE_ID', true),
           ('REL_PT_IDEN', 'REL_PT_IDEN_ID', 'REL_PT_ID', false),
           ('REL_PT_CMNT', 'REL_PT_CMNT_ID', 'REL_PT_ID', false),
           ('REL_PT_CSTM_FLD_VAL', 'REL_PT_CSTM_FLD_VAL_ID', 'REL_PT_ID', false),
           ('EMIS_UNIT', 'EMIS_UNIT_ID', 'FAC_SITE_ID', true),
           ('EMIS_UNIT_IDEN', 'EMIS_UNIT_IDEN_ID', 'EMIS_UNIT_ID', false),
           ('EMIS_UNIT_CMNT', 'EMIS_UNIT_CMNT_ID', 'EMIS_UNIT_ID', false),
           ('EMIS_UNIT_CSTM_FLD_VAL', 'EMIS_UNIT_CSTM_FLD_VAL_ID', 'EMIS_UNIT_ID', false),
           ('EMIS_UNIT_REG_PGM', 'EMIS_UNIT_REG_PGM_ID', 'EMIS_UNIT_ID', false),
           ('EMIS_UNIT_CTRL_APCH', 'EMIS_UNIT_CTRL_APCH_ID', 'EMIS_UNIT_ID', false),
           ('EMIS_UNIT_CTRL_DEVC', 'EMIS_UNIT_CTRL_DEVC_ID', 'EMIS_UNIT_CTRL_APCH_ID', false),
           ('UNIT_PROC', 'UNIT_PROC_ID', 'EMIS_UNIT_ID', true),
           ('UNIT_PROC_IDEN', 'UNIT_PROC_IDEN_ID', 'UNIT_PROC_ID', false),
           ('UNIT_PROC_CMNT', 'UNIT_PROC_CMNT_ID', 'UNIT_PROC_ID', false),
           ('UNIT_PROC_CSTM_FLD_VAL', 'UNIT_PROC_CSTM_FLD_VAL_ID', 'UNIT_PROC_ID', false),
           ('UNIT_PROC_REG_PGM', 'UNIT_PROC_REG_PGM_ID', 'UNIT_PROC_ID', false),
           ('UNIT_PROC_CTRL_APCH', 'UNIT_PROC_CTRL_APCH_ID', 'UNIT_PROC_ID', false),
           ('UNIT_PROC_CTRL_DEVC', 'UNIT_PROC_CTRL_DEVC_ID', 'UNIT_PROC_CTRL_APCH_ID', false),
           ('UNIT_PROC_REL_PT', 'UNIT_PROC_REL_PT_ID', 'UNIT_PROC_ID', false),
           ('RPT_PRD', 'RPT_PRD_ID', 'UNIT_PROC_ID', false),
           ('RPT_PRD_EMIS', 'RPT_PRD_EMIS_ID', 'RPT_PRD_ID', false),
           ('RPT_PRD_CSTM_FLD_VAL', 'RPT_PRD_CSTM_FLD_VAL_ID', 'RPT_PRD_ID', false)
$$;

-- Copies facility p_fac with everything below it from the p_from tables to the p_to tables
-- (prefix M or P); p_fac_set sets columns of the new facility row. p_link: the copied entities link
-- to the rows they were copied from (MSTR_*_ID); p_add: SQL value for IS_ADD_IND where the table
-- has it (rows copied from the master were not added in the report).
-- Returns the new facility id.
CREATE FUNCTION eltatra_copy_facility(p_from text, p_to text, p_fac integer, p_fac_set text[],
                                      p_link boolean, p_add text) RETURNS integer LANGUAGE plpgsql AS $$
DECLARE
    t record;
    v_set text[];
    v_new integer;
BEGIN
    PERFORM eltatra_map_reset();
    PERFORM eltatra_copy(p_from || '_FAC_SITE', p_to || '_FAC_SITE', 'FAC_SITE_ID', NULL, p_fac_set, p_fac);
    FOR t IN SELECT * FROM eltatra_tree() LOOP
        v_set := '{}';
        IF t.entity AND p_link THEN
            v_set := v_set || format('MSTR_%s=s.%s', t.key, t.key);
        END IF;
        IF p_add IS NOT NULL THEN
            v_set := v_set || ('IS_ADD_IND=' || p_add);
        END IF;
        PERFORM eltatra_copy(p_from || '_' || t.tbl, p_to || '_' || t.tbl, t.key, t.parent, v_set);
    END LOOP;
    EXECUTE 'SELECT new_id FROM eltatra_id_map WHERE kind = ''FAC_SITE_ID''' INTO v_new;
    RETURN v_new;
END $$;

-- Deletes, in the p_prefix tables, the facilities listed in eltatra_id_map under kind
-- 'DEL_FAC_SITE_ID' with everything below them (p_whole), or (not p_whole) only the rows below them
-- and below the entities listed under 'DEL_' || key, keeping facilities and entities.
CREATE FUNCTION eltatra_delete(p_prefix text, p_whole boolean) RETURNS void LANGUAGE plpgsql AS $$
DECLARE
    t record;
BEGIN
    FOR t IN SELECT * FROM eltatra_tree() LOOP
        IF to_regclass(p_prefix || '_' || t.tbl) IS NOT NULL AND (p_whole OR NOT t.entity) THEN
            EXECUTE format('INSERT INTO eltatra_id_map SELECT %L, s.%s, NULL FROM %s_%s s WHERE s.%s IN (SELECT old_id FROM eltatra_id_map WHERE kind = %L)',
                           'DEL_' || t.key, t.key, p_prefix, t.tbl, t.parent, 'DEL_' || t.parent);
        END IF;
    END LOOP;
    FOR t IN SELECT * FROM eltatra_tree() WITH ORDINALITY AS x(tbl, key, parent, entity, n) ORDER BY n DESC LOOP
        IF to_regclass(p_prefix || '_' || t.tbl) IS NOT NULL AND (p_whole OR NOT t.entity) THEN
            EXECUTE format('DELETE FROM %s_%s WHERE %s IN (SELECT old_id FROM eltatra_id_map WHERE kind = %L)',
                           p_prefix, t.tbl, t.key, 'DEL_' || t.key);
        END IF;
    END LOOP;
    IF p_whole THEN
        EXECUTE format('DELETE FROM %s_FAC_SITE WHERE FAC_SITE_ID IN (SELECT old_id FROM eltatra_id_map WHERE kind = %L)',
                       p_prefix, 'DEL_FAC_SITE_ID');
    END IF;
END $$;

-- ---------------------------------------------------------------------------------------------
-- Reports.

-- Starts work on report p_agn_rpt_id: copies the master inventory of the report's facility into
-- the agency copy (M_* rows with AGN_RPT_ID, p_is_public_report 0) or into the facility copy (P_*
-- rows under the report's P_FAC_EMIS_RPT, p_is_public_report 1). Reporting periods of unit
-- processes that still report in the report year are copied for the report's period, and a
-- process that has none gets an annual routine one. A report already started is left as it is.
CREATE FUNCTION eltatra_start_rpt(p_agn_rpt_id integer, p_is_public_report integer) RETURNS integer LANGUAGE plpgsql AS $$
DECLARE
    r M_AGN_RPT%ROWTYPE;
    v_to text := CASE WHEN p_is_public_report = 1 THEN 'P' ELSE 'M' END;
    v_pub integer;
    v_new integer;
BEGIN
    SELECT * INTO r FROM M_AGN_RPT WHERE AGN_RPT_ID = p_agn_rpt_id;
    IF NOT FOUND OR NOT EXISTS (SELECT 1 FROM M_FAC_SITE WHERE FAC_SITE_ID = r.FAC_SITE_ID) THEN
        RETURN 2;
    END IF;
    IF v_to = 'P' THEN
        SELECT FAC_EMIS_RPT_ID INTO v_pub FROM P_FAC_EMIS_RPT WHERE AGN_RPT_ID = p_agn_rpt_id ORDER BY FAC_EMIS_RPT_ID LIMIT 1;
        IF v_pub IS NULL THEN
            INSERT INTO P_FAC_EMIS_RPT (AGN_RPT_ID, RPT_RDY_SUBM_IND, RPT_SUBM_IND) VALUES (p_agn_rpt_id, 0, 0)
            RETURNING FAC_EMIS_RPT_ID INTO v_pub;
        ELSIF EXISTS (SELECT 1 FROM P_FAC_SITE WHERE FAC_EMIS_RPT_ID = v_pub) THEN
            RETURN 0;
        END IF;
        v_new := eltatra_copy_facility('M', 'P', r.FAC_SITE_ID, ARRAY['FAC_EMIS_RPT_ID=' || v_pub], true, '''0''');
    ELSE
        IF EXISTS (SELECT 1 FROM M_FAC_SITE WHERE AGN_RPT_ID = p_agn_rpt_id AND NOT FAC_SITE_MSTR_IND) THEN
            RETURN 0;
        END IF;
        v_new := eltatra_copy_facility('M', 'M', r.FAC_SITE_ID, ARRAY['FAC_SITE_MSTR_IND=false', 'AGN_RPT_ID=' || p_agn_rpt_id], true, NULL);
    END IF;

    -- Only processes that still report in the report year keep reporting periods, dated to the report.
    EXECUTE format('DELETE FROM %1$s_RPT_PRD_EMIS WHERE RPT_PRD_ID IN (SELECT rp.RPT_PRD_ID FROM %1$s_RPT_PRD rp
                      JOIN %1$s_UNIT_PROC up ON up.UNIT_PROC_ID = rp.UNIT_PROC_ID JOIN %1$s_EMIS_UNIT eu ON eu.EMIS_UNIT_ID = up.EMIS_UNIT_ID
                     WHERE eu.FAC_SITE_ID = $1 AND up.FINAL_EMIS_YEAR < $2)', v_to) USING v_new, r.RPT_YEAR;
    IF v_to = 'P' THEN
        DELETE FROM P_RPT_PRD_CSTM_FLD_VAL WHERE RPT_PRD_ID IN (SELECT rp.RPT_PRD_ID FROM P_RPT_PRD rp
               JOIN P_UNIT_PROC up ON up.UNIT_PROC_ID = rp.UNIT_PROC_ID JOIN P_EMIS_UNIT eu ON eu.EMIS_UNIT_ID = up.EMIS_UNIT_ID
              WHERE eu.FAC_SITE_ID = v_new AND up.FINAL_EMIS_YEAR < r.RPT_YEAR);
    END IF;
    EXECUTE format('DELETE FROM %1$s_RPT_PRD WHERE UNIT_PROC_ID IN (SELECT up.UNIT_PROC_ID FROM %1$s_UNIT_PROC up
                      JOIN %1$s_EMIS_UNIT eu ON eu.EMIS_UNIT_ID = up.EMIS_UNIT_ID WHERE eu.FAC_SITE_ID = $1 AND up.FINAL_EMIS_YEAR < $2)', v_to)
            USING v_new, r.RPT_YEAR;
    EXECUTE format('UPDATE %1$s_RPT_PRD SET START_DATE = coalesce($3, START_DATE), END_DATE = coalesce($4, END_DATE)
                     WHERE UNIT_PROC_ID IN (SELECT up.UNIT_PROC_ID FROM %1$s_UNIT_PROC up JOIN %1$s_EMIS_UNIT eu ON eu.EMIS_UNIT_ID = up.EMIS_UNIT_ID
                                             WHERE eu.FAC_SITE_ID = $1)', v_to)
            USING v_new, r.RPT_YEAR, r.RPT_PRD_START_DATE, r.RPT_PRD_END_DATE;
    EXECUTE format('INSERT INTO %1$s_RPT_PRD (UNIT_PROC_ID, E_RPT_PRD_TYPE_CD, E_EMIS_OPER_TYPE_CD, START_DATE, END_DATE, LAST_UPDATED_DATE)
                    SELECT up.UNIT_PROC_ID, ''A'', ''R'', $3, $4, LOCALTIMESTAMP FROM %1$s_UNIT_PROC up JOIN %1$s_EMIS_UNIT eu ON eu.EMIS_UNIT_ID = up.EMIS_UNIT_ID
                     WHERE eu.FAC_SITE_ID = $1 AND (up.FINAL_EMIS_YEAR IS NULL OR up.FINAL_EMIS_YEAR >= $2)
                       AND NOT EXISTS (SELECT 1 FROM %1$s_RPT_PRD rp WHERE rp.UNIT_PROC_ID = up.UNIT_PROC_ID)', v_to)
            USING v_new, r.RPT_YEAR, r.RPT_PRD_START_DATE, r.RPT_PRD_END_DATE;
    RETURN 0;
END $$;

CREATE FUNCTION p_start_agn_rpt(p_agn_rpt_id integer, p_is_public_report integer, INOUT p_err_code numeric) LANGUAGE plpgsql AS $$
BEGIN
    p_err_code := eltatra_start_rpt(p_agn_rpt_id, p_is_public_report);
EXCEPTION WHEN OTHERS THEN
    RAISE WARNING 'p_start_agn_rpt(%): %', p_agn_rpt_id, SQLERRM;
    p_err_code := 1;
END $$;

CREATE FUNCTION p_start_pub_rpt(p_agn_rpt_id integer, p_is_public_report integer, INOUT p_err_code numeric) LANGUAGE plpgsql AS $$
BEGIN
    p_err_code := eltatra_start_rpt(p_agn_rpt_id, p_is_public_report);
EXCEPTION WHEN OTHERS THEN
    RAISE WARNING 'p_start_pub_rpt(%): %', p_agn_rpt_id, SQLERRM;
    p_err_code := 1;
END $$;

-- Loads the report a facility submitted into the agency's copy of the report: the agency copy
-- (M_* rows with AGN_RPT_ID) is replaced by the facility copy (P_*), whose rows keep their links to
-- the master rows; identifiers, alternate names and comments, which the facility copy has not, come
-- from the master rows; the facility's attachments join the agency report's. Sets RPT_LOAD_DATE.
CREATE FUNCTION p_load_pub_rpt(p_agn_rpt_id integer, INOUT p_err_code numeric) LANGUAGE plpgsql AS $$
DECLARE
    r M_AGN_RPT%ROWTYPE;
    v_pub integer;
    v_pfac integer;
    v_new integer;
    t record;
BEGIN
    SELECT * INTO r FROM M_AGN_RPT WHERE AGN_RPT_ID = p_agn_rpt_id;
    SELECT e.FAC_EMIS_RPT_ID, f.FAC_SITE_ID INTO v_pub, v_pfac
      FROM P_FAC_EMIS_RPT e JOIN P_FAC_SITE f ON f.FAC_EMIS_RPT_ID = e.FAC_EMIS_RPT_ID
     WHERE e.AGN_RPT_ID = p_agn_rpt_id ORDER BY e.FAC_EMIS_RPT_ID LIMIT 1;
    IF r.AGN_RPT_ID IS NULL OR v_pfac IS NULL THEN
        p_err_code := 2;
        RETURN;
    END IF;

    PERFORM eltatra_map_reset();
    INSERT INTO eltatra_id_map SELECT 'DEL_FAC_SITE_ID', FAC_SITE_ID, NULL FROM M_FAC_SITE
     WHERE AGN_RPT_ID = p_agn_rpt_id AND NOT FAC_SITE_MSTR_IND;
    PERFORM eltatra_delete('M', true);

    v_new := eltatra_copy_facility('P', 'M', v_pfac,
        ARRAY['FAC_SITE_MSTR_IND=false', 'AGN_RPT_ID=' || p_agn_rpt_id,
              'PRIMARY_SIC_CD=(SELECT x.PRIMARY_SIC_CD FROM M_FAC_SITE x WHERE x.FAC_SITE_ID = ' || r.FAC_SITE_ID || ')'],
        false, NULL);

    -- What only the master rows hold, copied from them onto their copies.
    PERFORM eltatra_map_reset();
    INSERT INTO eltatra_id_map VALUES ('FAC_SITE_ID', r.FAC_SITE_ID, v_new);
    INSERT INTO eltatra_id_map SELECT 'CTRL_DEVC_ID', MSTR_CTRL_DEVC_ID, CTRL_DEVC_ID FROM M_CTRL_DEVC WHERE FAC_SITE_ID = v_new AND MSTR_CTRL_DEVC_ID IS NOT NULL;
    INSERT INTO eltatra_id_map SELECT 'REL_PT_ID', MSTR_REL_PT_ID, REL_PT_ID FROM M_REL_PT WHERE FAC_SITE_ID = v_new AND MSTR_REL_PT_ID IS NOT NULL;
    INSERT INTO eltatra_id_map SELECT 'EMIS_UNIT_ID', MSTR_EMIS_UNIT_ID, EMIS_UNIT_ID FROM M_EMIS_UNIT WHERE FAC_SITE_ID = v_new AND MSTR_EMIS_UNIT_ID IS NOT NULL;
    INSERT INTO eltatra_id_map SELECT 'UNIT_PROC_ID', up.MSTR_UNIT_PROC_ID, up.UNIT_PROC_ID FROM M_UNIT_PROC up
      JOIN M_EMIS_UNIT eu ON eu.EMIS_UNIT_ID = up.EMIS_UNIT_ID WHERE eu.FAC_SITE_ID = v_new AND up.MSTR_UNIT_PROC_ID IS NOT NULL;
    FOR t IN SELECT * FROM eltatra_tree() WHERE tbl LIKE '%IDEN' OR tbl LIKE '%CMNT' OR tbl = 'ALT_FAC_NAME' LOOP
        PERFORM eltatra_copy('M_' || t.tbl, 'M_' || t.tbl, t.key, t.parent);
    END LOOP;

    INSERT INTO M_RPT_ATTCH (RPT_ID, ATTCH_NAME, ATTCH_DESC, ATTCH_CONT_TYPE, ATTCH_OBJ)
    SELECT p_agn_rpt_id, a.ATTCH_NAME, a.ATTCH_DESC, a.ATTCH_CONT_TYPE, a.ATTCH_OBJ FROM P_RPT_ATTCH a
     WHERE a.RPT_ID = v_pub
       AND NOT EXISTS (SELECT 1 FROM M_RPT_ATTCH m WHERE m.RPT_ID = p_agn_rpt_id AND m.ATTCH_NAME IS NOT DISTINCT FROM a.ATTCH_NAME);

    UPDATE M_AGN_RPT SET RPT_LOAD_DATE = LOCALTIMESTAMP WHERE AGN_RPT_ID = p_agn_rpt_id;
    p_err_code := 0;
EXCEPTION WHEN OTHERS THEN
    RAISE WARNING 'p_load_pub_rpt(%): %', p_agn_rpt_id, SQLERRM;
    p_err_code := 1;
END $$;

-- Completes the review of report p_agn_rpt_id and promotes the agency copy into the master
-- inventory: the master facility and the master rows the copy links to take the copy's values, rows
-- added in the report become new master rows (and the copy links to them), and what lies below them
-- (identifiers, addresses, contacts, approaches, reporting periods, ...) is replaced by the copy's.
-- Master rows the report does not hold stay. Sets RPT_COMPLETE_DATE.
CREATE FUNCTION p_promote_rpt(p_agn_rpt_id integer, INOUT p_err_code numeric) LANGUAGE plpgsql AS $$
DECLARE
    v_master integer;
    v_copy integer;
    t record;
    v_mstr text;
BEGIN
    SELECT r.FAC_SITE_ID, c.FAC_SITE_ID INTO v_master, v_copy
      FROM M_AGN_RPT r JOIN M_FAC_SITE c ON c.AGN_RPT_ID = r.AGN_RPT_ID AND NOT c.FAC_SITE_MSTR_IND
     WHERE r.AGN_RPT_ID = p_agn_rpt_id ORDER BY c.FAC_SITE_ID LIMIT 1;
    IF v_copy IS NULL THEN
        p_err_code := 2;
        RETURN;
    END IF;

    PERFORM eltatra_map_reset();
    INSERT INTO eltatra_id_map VALUES ('FAC_SITE_ID', v_copy, v_master);
    PERFORM eltatra_update('M_FAC_SITE', 'FAC_SITE_ID', ARRAY['FAC_SITE_MSTR_IND', 'AGN_RPT_ID']);
    FOR t IN SELECT * FROM eltatra_tree() WHERE entity LOOP
        v_mstr := 'MSTR_' || t.key;
        EXECUTE format('INSERT INTO eltatra_id_map SELECT %L, s.%s, s.%s FROM M_%s s WHERE s.%s IN (SELECT old_id FROM eltatra_id_map WHERE kind = %L) AND s.%s IS NOT NULL',
                       t.key, t.key, v_mstr, t.tbl, t.parent, t.parent, v_mstr);
        PERFORM eltatra_copy('M_' || t.tbl, 'M_' || t.tbl, t.key, t.parent, '{}', NULL, format('s.%s IS NULL', v_mstr));
        PERFORM eltatra_update('M_' || t.tbl, t.key, ARRAY[v_mstr]);
        EXECUTE format('UPDATE M_%s c SET %s = m.new_id FROM eltatra_id_map m WHERE m.kind = %L AND m.old_id = c.%s AND c.%s IS NULL',
                       t.tbl, v_mstr, t.key, t.key, v_mstr);
        EXECUTE format('INSERT INTO eltatra_id_map SELECT %L, new_id, NULL FROM eltatra_id_map WHERE kind = %L', 'DEL_' || t.key, t.key);
    END LOOP;
    INSERT INTO eltatra_id_map VALUES ('DEL_FAC_SITE_ID', v_master, NULL);
    PERFORM eltatra_delete('M', false);
    FOR t IN SELECT * FROM eltatra_tree() WHERE NOT entity LOOP
        PERFORM eltatra_copy('M_' || t.tbl, 'M_' || t.tbl, t.key, t.parent);
    END LOOP;

    UPDATE M_AGN_RPT SET RPT_COMPLETE_DATE = LOCALTIMESTAMP WHERE AGN_RPT_ID = p_agn_rpt_id;
    p_err_code := 0;
EXCEPTION WHEN OTHERS THEN
    RAISE WARNING 'p_promote_rpt(%): %', p_agn_rpt_id, SQLERRM;
    p_err_code := 1;
END $$;

-- ---------------------------------------------------------------------------------------------
-- Emission calculations.

-- Overall control efficiency (percent) of the control approach that governs pollutant
-- p_pollutant_cd of unit process p_unit_proc_id in p_report_year: the process's own approach
-- (p_up_ind 1) or its emission unit's (p_up_ind 0), in the facility copy (p_public_ind 1) or the
-- agency tables (0). It is capture efficiency x effectiveness x the combined reduction of the
-- approach's devices for the pollutant, 1 - (1 - e1)(1 - e2)...; 0 when there is no approach, the
-- approach is "not controlled" or starts after the report year, or no device controls the pollutant.
CREATE FUNCTION p_get_overall_ctrl_pct(p_report_year integer, p_public_ind integer, p_unit_proc_id integer,
                                       p_pollutant_cd varchar, p_up_ind integer, INOUT p_overall_ctrl_pct double precision)
LANGUAGE plpgsql AS $$
DECLARE
    v_pre text := CASE WHEN p_public_ind = 1 THEN 'P' ELSE 'M' END;
    v_owner text := CASE WHEN p_up_ind = 1 THEN 'UNIT_PROC' ELSE 'EMIS_UNIT' END;
    v_owner_id integer;
    a record;
    v_eff double precision;
    v_pass double precision := 1;
BEGIN
    p_overall_ctrl_pct := 0;
    IF p_up_ind = 1 THEN
        v_owner_id := p_unit_proc_id;
    ELSE
        EXECUTE format('SELECT EMIS_UNIT_ID FROM %s_UNIT_PROC WHERE UNIT_PROC_ID = $1', v_pre) INTO v_owner_id USING p_unit_proc_id;
    END IF;
    EXECUTE format('SELECT %2$s_CTRL_APCH_ID AS id, PCT_CTRL_APCH_CAP_EFCY AS cap, PCT_CTRL_APCH_EFCT AS efct, FIRST_INV_YEAR AS yr, NO_CTRL_IND AS none
                      FROM %1$s_%2$s_CTRL_APCH WHERE %2$s_ID = $1 ORDER BY %2$s_CTRL_APCH_ID DESC LIMIT 1', v_pre, v_owner)
            INTO a USING v_owner_id;
    IF a.id IS NULL OR a.none OR coalesce(a.yr, 0) > p_report_year THEN
        RETURN;
    END IF;
    FOR v_eff IN EXECUTE format('SELECT p.PCT_CTRL_MEAS_REDC_EFCY FROM %1$s_%2$s_CTRL_DEVC d
                                   JOIN %1$s_CTRL_DEVC_POLLUTANT p ON p.CTRL_DEVC_ID = d.CTRL_DEVC_ID
                                  WHERE d.%2$s_CTRL_APCH_ID = $1 AND p.E_POLLUTANT_CD = $2 AND p.PCT_CTRL_MEAS_REDC_EFCY IS NOT NULL
                                  ORDER BY d.SEQ_NUM', v_pre, v_owner) USING a.id, p_pollutant_cd LOOP
        v_pass := v_pass * (1 - v_eff / 100);
    END LOOP;
    p_overall_ctrl_pct := coalesce(a.cap, 100) / 100 * coalesce(a.efct, 100) / 100 * (1 - v_pass) * 100;
END $$;

-- Tons per unit of an emission factor's numerator.
CREATE FUNCTION eltatra_tons(p_uom varchar) RETURNS double precision LANGUAGE sql IMMUTABLE AS $$
    SELECT CASE upper(coalesce(p_uom, 'LB')) WHEN 'LB' THEN 0.0005 WHEN 'TON' THEN 1 WHEN 'KG' THEN 0.00110231131
                                             WHEN 'G' THEN 0.00000110231131 WHEN 'MTON' THEN 1.10231131 END
$$;

-- Estimates the emissions of pollutant p_pollutant_cd of a unit process in tons. With a
-- factor-based calculation method (E_EMIS_CALC_MTHD.FACTOR_IND) the total is throughput x factor
-- (the given factor, else the library's for the SCC, pollutant, method and unit; a library factor
-- ending in S or A is per percent of sulfur or ash content), converted from the factor's numerator
-- unit (pounds unless the library says otherwise) to tons; for a method whose factor is
-- uncontrolled (CTRL_IND) the overall control efficiency is applied and returned. p_err_code 0:
-- calculated; -1: not factor-based, the entered total stays; > 0: p_err_text says what is missing.
-- Summer-day emissions = total x summer activity share / summer season days; ozone-season
-- emissions = total x ozone-season activity share.
CREATE FUNCTION p_get_est_emis(p_report_year integer, p_unit_proc_id integer, p_throughput numeric,
    p_throughput_uom_cd varchar, p_throughput_type_cd varchar, p_src_class_cd varchar,
    p_pct_ash_cont numeric, p_pct_sulfur_cont numeric, p_act_summer_seas_days numeric,
    p_pct_summer_act numeric, p_pct_ozone_season_act numeric, p_pollutant_cd varchar,
    p_emis_calc_mthd_cd varchar, p_emis_fctr numeric, p_emis_fctr_dn_uom_cd varchar,
    p_up_ind boolean, p_public_ind boolean, INOUT p_total_emis double precision,
    OUT p_overall_ctrl_pct numeric, OUT p_summer_day_emis double precision,
    OUT p_ozone_season_emis double precision, OUT p_err_text varchar, OUT p_err_code integer)
LANGUAGE plpgsql AS $$
DECLARE
    m E_EMIS_CALC_MTHD%ROWTYPE;
    f A_EMIS_FCTR%ROWTYPE;
    v_factor double precision := p_emis_fctr;
    v_text text;
    v_tons double precision;
BEGIN
    p_err_code := 0;
    p_err_text := '';
    SELECT * INTO m FROM E_EMIS_CALC_MTHD WHERE E_EMIS_CALC_MTHD_CD = p_emis_calc_mthd_cd;
    IF NOT coalesce(m.FACTOR_IND, false) THEN
        p_err_code := -1;
    ELSE
        SELECT * INTO f FROM A_EMIS_FCTR
         WHERE E_SRC_CLASS_CD = p_src_class_cd AND E_POLLUTANT_CD = p_pollutant_cd AND E_EMIS_CALC_MTHD_CD = p_emis_calc_mthd_cd
           AND E_EMIS_FCTR_DN_UOM_CD = coalesce(p_emis_fctr_dn_uom_cd, p_throughput_uom_cd)
           AND (LAST_INV_YEAR = 0 OR LAST_INV_YEAR >= p_report_year)
         ORDER BY A_EMIS_FCTR_ID LIMIT 1;
        IF v_factor IS NULL AND f.EMIS_FCTR IS NOT NULL THEN
            v_text := upper(trim(f.EMIS_FCTR));
            IF v_text LIKE '%S' THEN
                v_factor := rtrim(v_text, 'S*')::double precision * p_pct_sulfur_cont;
            ELSIF v_text LIKE '%A' THEN
                v_factor := rtrim(v_text, 'A*')::double precision * p_pct_ash_cont;
            ELSE
                v_factor := v_text::double precision;
            END IF;
        END IF;
        v_tons := eltatra_tons(f.E_EMIS_FCTR_NM_UOM_CD);
        IF p_throughput IS NULL THEN
            p_err_code := 1;
            p_err_text := 'The annual throughput is needed to calculate the emissions.';
        ELSIF v_factor IS NULL THEN
            p_err_code := 2;
            p_err_text := 'No emission factor is given or known for this process, pollutant and calculation method.';
        ELSIF p_emis_fctr_dn_uom_cd IS NOT NULL AND p_throughput_uom_cd IS NOT NULL AND p_emis_fctr_dn_uom_cd <> p_throughput_uom_cd
              AND NOT EXISTS (SELECT 1 FROM E_CALC_PARM_UOM WHERE E_CALC_PARM_UOM_CD = p_throughput_uom_cd AND MAP_TO = p_emis_fctr_dn_uom_cd) THEN
            p_err_code := 3;
            p_err_text := 'The emission factor''s unit does not match the throughput''s unit.';
        ELSIF v_tons IS NULL THEN
            p_err_code := 4;
            p_err_text := 'The emission factor''s unit cannot be converted to tons.';
        ELSE
            p_total_emis := p_throughput * v_factor * v_tons;
            IF m.CTRL_IND THEN
                p_overall_ctrl_pct := p_get_overall_ctrl_pct(p_report_year, CASE WHEN p_public_ind THEN 1 ELSE 0 END,
                                                             p_unit_proc_id, p_pollutant_cd, CASE WHEN p_up_ind THEN 1 ELSE 0 END, NULL);
                p_total_emis := p_total_emis * (1 - p_overall_ctrl_pct / 100);
            END IF;
        END IF;
    END IF;
    IF p_err_code <= 0 AND p_total_emis IS NOT NULL THEN
        IF p_pct_summer_act IS NOT NULL AND coalesce(p_act_summer_seas_days, 0) > 0 THEN
            p_summer_day_emis := p_total_emis * p_pct_summer_act / 100 / p_act_summer_seas_days;
        END IF;
        IF p_pct_ozone_season_act IS NOT NULL THEN
            p_ozone_season_emis := p_total_emis * p_pct_ozone_season_act / 100;
        END IF;
    END IF;
END $$;

-- ---------------------------------------------------------------------------------------------
-- EIS staging.

-- Stages a facility for EPA's EIS: uses the CERS_CERS header p_cers_id, else the one of the data
-- category and year (made when there is none), and returns its id in p_cers_id; the facility's
-- earlier rows under it are replaced. The rows come from the master facility (p_use_mstr_ind) or
-- from the agency copy of its report for the year: units, processes and release points, plus the
-- release point apportionment (category FacilityInventory) or the reporting periods and their
-- emissions (category Point). p_err_code 0: staged; 2: no such facility.
CREATE FUNCTION p_cers_load(p_mstr_fac_site_id integer, p_use_mstr_ind boolean, p_emis_year integer,
    p_user_iden varchar, p_category varchar, INOUT p_cers_id varchar, OUT p_err_code integer)
LANGUAGE plpgsql AS $$
DECLARE
    v_src integer;
    v_fac integer;
BEGIN
    IF p_use_mstr_ind THEN
        SELECT f.FAC_SITE_ID INTO v_src FROM M_FAC_SITE f WHERE f.FAC_SITE_ID = p_mstr_fac_site_id AND f.FAC_SITE_MSTR_IND;
    ELSE
        SELECT c.FAC_SITE_ID INTO v_src FROM M_AGN_RPT r JOIN M_FAC_SITE c ON c.AGN_RPT_ID = r.AGN_RPT_ID AND NOT c.FAC_SITE_MSTR_IND
         WHERE r.FAC_SITE_ID = p_mstr_fac_site_id AND r.RPT_YEAR = p_emis_year ORDER BY r.AGN_RPT_ID DESC LIMIT 1;
    END IF;
    IF v_src IS NULL THEN
        p_err_code := 2;
        RETURN;
    END IF;
    p_cers_id := nullif(trim(p_cers_id), '');
    IF p_cers_id IS NULL OR NOT EXISTS (SELECT 1 FROM CERS_CERS WHERE CERS_ID = p_cers_id) THEN
        p_cers_id := coalesce(p_cers_id, (SELECT CERS_ID FROM CERS_CERS WHERE DATA_CATEGORY = p_category AND EMIS_YEAR = p_emis_year
                                                   ORDER BY EMIS_CRTN_DATE DESC LIMIT 1));
        IF p_cers_id IS NULL OR NOT EXISTS (SELECT 1 FROM CERS_CERS WHERE CERS_ID = p_cers_id) THEN
            p_cers_id := coalesce(p_cers_id, replace(gen_random_uuid()::text, '-', ''));
            INSERT INTO CERS_CERS (CERS_ID, DATA_CATEGORY, USER_IDEN, PROG_SYS_CODE, EMIS_YEAR, EMIS_CRTN_DATE)
            VALUES (p_cers_id, p_category, p_user_iden, 'ELTATRA', p_emis_year, LOCALTIMESTAMP);
        END IF;
    END IF;
    UPDATE CERS_CERS SET USER_IDEN = p_user_iden, EMIS_CRTN_DATE = LOCALTIMESTAMP WHERE CERS_ID = p_cers_id;

    -- The facility's earlier rows under this header go first.
    DELETE FROM CERS_RPT_PRD_EMIS WHERE CERS_RPT_PRD_ID IN (SELECT rp.CERS_RPT_PRD_ID FROM CERS_RPT_PRD rp
           JOIN CERS_UNIT_EMIS_PRCS p ON p.CERS_PRCS_ID = rp.CERS_PRCS_ID JOIN CERS_EMIS_UNIT u ON u.CERS_EMIS_UNIT_ID = p.CERS_EMIS_UNIT_ID
           JOIN CERS_FAC_SITE f ON f.CERS_FAC_SITE_ID = u.CERS_FAC_SITE_ID WHERE f.CERS_ID = p_cers_id AND f.MSTR_FAC_SITE_ID = p_mstr_fac_site_id);
    DELETE FROM CERS_RPT_PRD WHERE CERS_PRCS_ID IN (SELECT p.CERS_PRCS_ID FROM CERS_UNIT_EMIS_PRCS p
           JOIN CERS_EMIS_UNIT u ON u.CERS_EMIS_UNIT_ID = p.CERS_EMIS_UNIT_ID JOIN CERS_FAC_SITE f ON f.CERS_FAC_SITE_ID = u.CERS_FAC_SITE_ID
           WHERE f.CERS_ID = p_cers_id AND f.MSTR_FAC_SITE_ID = p_mstr_fac_site_id);
    DELETE FROM CERS_REL_PT_APPT WHERE CERS_PRCS_ID IN (SELECT p.CERS_PRCS_ID FROM CERS_UNIT_EMIS_PRCS p
           JOIN CERS_EMIS_UNIT u ON u.CERS_EMIS_UNIT_ID = p.CERS_EMIS_UNIT_ID JOIN CERS_FAC_SITE f ON f.CERS_FAC_SITE_ID = u.CERS_FAC_SITE_ID
           WHERE f.CERS_ID = p_cers_id AND f.MSTR_FAC_SITE_ID = p_mstr_fac_site_id);
    DELETE FROM CERS_UNIT_EMIS_PRCS WHERE CERS_EMIS_UNIT_ID IN (SELECT u.CERS_EMIS_UNIT_ID FROM CERS_EMIS_UNIT u
           JOIN CERS_FAC_SITE f ON f.CERS_FAC_SITE_ID = u.CERS_FAC_SITE_ID WHERE f.CERS_ID = p_cers_id AND f.MSTR_FAC_SITE_ID = p_mstr_fac_site_id);
    DELETE FROM CERS_EMIS_UNIT WHERE CERS_FAC_SITE_ID IN (SELECT CERS_FAC_SITE_ID FROM CERS_FAC_SITE WHERE CERS_ID = p_cers_id AND MSTR_FAC_SITE_ID = p_mstr_fac_site_id);
    DELETE FROM CERS_REL_PT WHERE CERS_FAC_SITE_ID IN (SELECT CERS_FAC_SITE_ID FROM CERS_FAC_SITE WHERE CERS_ID = p_cers_id AND MSTR_FAC_SITE_ID = p_mstr_fac_site_id);
    DELETE FROM CERS_FAC_SITE WHERE CERS_ID = p_cers_id AND MSTR_FAC_SITE_ID = p_mstr_fac_site_id;

    INSERT INTO CERS_FAC_SITE (CERS_ID, MSTR_FAC_SITE_ID, FAC_SITE_IDEN, FAC_SITE_NAME, FAC_SITE_STAT_CD, LAT_MEAS, LONG_MEAS)
    SELECT p_cers_id, p_mstr_fac_site_id, FAC_SITE_IDEN, FAC_SITE_NAME, E_FAC_SITE_STAT_CD, LAT_MEAS, LONG_MEAS FROM M_FAC_SITE WHERE FAC_SITE_ID = v_src
    RETURNING CERS_FAC_SITE_ID INTO v_fac;
    INSERT INTO CERS_REL_PT (CERS_FAC_SITE_ID, SRC_REL_PT_ID, REL_PT_IDEN, REL_PT_DESC, REL_PT_TYPE_CD, REL_PT_STAT_CD)
    SELECT v_fac, REL_PT_ID, REL_PT_IDEN, REL_PT_DESC, E_REL_PT_TYPE_CD, E_REL_PT_STAT_CD FROM M_REL_PT WHERE FAC_SITE_ID = v_src;
    INSERT INTO CERS_EMIS_UNIT (CERS_FAC_SITE_ID, SRC_EMIS_UNIT_ID, UNIT_IDEN, UNIT_DESC, UNIT_TYPE_CD, UNIT_STAT_CD)
    SELECT v_fac, EMIS_UNIT_ID, EMIS_UNIT_IDEN, UNIT_DESC, E_UNIT_TYPE_CD, E_UNIT_STAT_CD FROM M_EMIS_UNIT WHERE FAC_SITE_ID = v_src ORDER BY EMIS_UNIT_ID;
    INSERT INTO CERS_UNIT_EMIS_PRCS (CERS_EMIS_UNIT_ID, SRC_UNIT_PROC_ID, PRCS_IDEN, PRCS_DESC, SRC_CLASS_CD)
    SELECT cu.CERS_EMIS_UNIT_ID, up.UNIT_PROC_ID, up.UNIT_PROC_IDEN, up.PROC_DESC, up.E_SRC_CLASS_CD
      FROM M_UNIT_PROC up JOIN M_EMIS_UNIT eu ON eu.EMIS_UNIT_ID = up.EMIS_UNIT_ID
      JOIN CERS_EMIS_UNIT cu ON cu.CERS_FAC_SITE_ID = v_fac AND cu.SRC_EMIS_UNIT_ID = eu.EMIS_UNIT_ID
     WHERE eu.FAC_SITE_ID = v_src AND (up.FINAL_EMIS_YEAR IS NULL OR up.FINAL_EMIS_YEAR >= p_emis_year);
    IF p_category = 'Point' THEN
        INSERT INTO CERS_RPT_PRD (CERS_PRCS_ID, SRC_RPT_PRD_ID, RPT_PRD_TYPE_CD, EMIS_OPER_TYPE_CD, CALC_PARM_TYPE_CD, CALC_PARM_VAL, CALC_PARM_UOM_CD, CALC_MTRL_CD)
        SELECT cp.CERS_PRCS_ID, rp.RPT_PRD_ID, rp.E_RPT_PRD_TYPE_CD, rp.E_EMIS_OPER_TYPE_CD, rp.E_CALC_PARM_TYPE_CD, rp.CALC_PARM_VAL, rp.E_CALC_PARM_UOM_CD, rp.E_CALC_MTRL_TYPE_CD
          FROM M_RPT_PRD rp JOIN CERS_UNIT_EMIS_PRCS cp ON cp.SRC_UNIT_PROC_ID = rp.UNIT_PROC_ID
          JOIN CERS_EMIS_UNIT cu ON cu.CERS_EMIS_UNIT_ID = cp.CERS_EMIS_UNIT_ID AND cu.CERS_FAC_SITE_ID = v_fac;
        INSERT INTO CERS_RPT_PRD_EMIS (CERS_RPT_PRD_ID, POLLUTANT_CD, TOTAL_EMIS, EMIS_UOM_CD, EMIS_CALC_MTHD_CD)
        SELECT cr.CERS_RPT_PRD_ID, e.E_POLLUTANT_CD, e.TOTAL_EMIS, e.E_EMIS_UOM_CD, e.E_EMIS_CALC_MTHD_CD
          FROM M_RPT_PRD_EMIS e JOIN CERS_RPT_PRD cr ON cr.SRC_RPT_PRD_ID = e.RPT_PRD_ID
          JOIN CERS_UNIT_EMIS_PRCS cp ON cp.CERS_PRCS_ID = cr.CERS_PRCS_ID
          JOIN CERS_EMIS_UNIT cu ON cu.CERS_EMIS_UNIT_ID = cp.CERS_EMIS_UNIT_ID AND cu.CERS_FAC_SITE_ID = v_fac;
    ELSE
        INSERT INTO CERS_REL_PT_APPT (CERS_PRCS_ID, CERS_REL_PT_ID, AVG_PCT_EMIS)
        SELECT cp.CERS_PRCS_ID, cr.CERS_REL_PT_ID, a.AVG_PCT_EMIS
          FROM M_UNIT_PROC_REL_PT a JOIN CERS_UNIT_EMIS_PRCS cp ON cp.SRC_UNIT_PROC_ID = a.UNIT_PROC_ID
          JOIN CERS_EMIS_UNIT cu ON cu.CERS_EMIS_UNIT_ID = cp.CERS_EMIS_UNIT_ID AND cu.CERS_FAC_SITE_ID = v_fac
          JOIN CERS_REL_PT cr ON cr.SRC_REL_PT_ID = a.REL_PT_ID AND cr.CERS_FAC_SITE_ID = v_fac;
    END IF;
    p_err_code := 0;
EXCEPTION WHEN OTHERS THEN
    RAISE WARNING 'p_cers_load(%): %', p_mstr_fac_site_id, SQLERRM;
    p_err_code := 1;
END $$;
