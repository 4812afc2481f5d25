-- Seed rows: the codes the code itself writes, minimal EPA code lists for the forms (load EPA's
-- full lists for real use), and one agency administrator.

-- The program system of every identifier the application makes.
INSERT INTO A_PROG_SYS (A_PROG_SYS_CD, PROG_SYS_DESC, EPA_CD) VALUES ('ELTATRA', 'Eltatra', 'ELTATRA');

-- Statuses: only facilities and units operating (OP) before the report year get reporting periods.
INSERT INTO E_FAC_SITE_STAT (E_FAC_SITE_STAT_CD, FAC_SITE_STAT_DESC, EPA_CD) VALUES
    ('OP', 'Operating', 'OP'), ('TS', 'Temporarily Shutdown', 'TS'), ('PS', 'Permanently Shutdown', 'PS');
INSERT INTO E_UNIT_STAT (E_UNIT_STAT_CD, UNIT_STAT_DESC, EPA_CD) VALUES
    ('OP', 'Operating', 'OP'), ('TS', 'Temporarily Shutdown', 'TS'), ('PS', 'Permanently Shutdown', 'PS');
INSERT INTO E_REL_PT_STAT (E_REL_PT_STAT_CD, REL_PT_STAT_DESC, EPA_CD) VALUES
    ('OP', 'Operating', 'OP'), ('TS', 'Temporarily Shutdown', 'TS'), ('PS', 'Permanently Shutdown', 'PS');
INSERT INTO A_CTRL_DEVC_STAT (A_CTRL_DEVC_STAT_CD, CTRL_DEVC_STAT_DESC, EPA_CD) VALUES
    ('OP', 'Operating', 'OP'), ('TS', 'Temporarily Shutdown', 'TS'), ('PS', 'Permanently Shutdown', 'PS');

-- Reporting periods: annual (A), routine operation (R).
INSERT INTO E_RPT_PRD_TYPE (E_RPT_PRD_TYPE_CD, RPT_PRD_TYPE_NAME, RPT_PRD_TYPE_DESC, EPA_CD) VALUES ('A', 'Annual', 'Annual', 'A');
INSERT INTO E_EMIS_OPER_TYPE (E_EMIS_OPER_TYPE_CD, EMIS_OPER_TYPE_DESC, EPA_CD) VALUES ('R', 'Routine', 'R');

-- Release points: type 1 is fugitive; dimensions default to feet.
INSERT INTO E_REL_PT_TYPE (E_REL_PT_TYPE_CD, REL_PT_TYPE_DESC, EPA_CD) VALUES
    ('1', 'Fugitive', '1'), ('2', 'Vertical', '2'), ('3', 'Horizontal', '3'), ('4', 'Goose Neck', '4'),
    ('5', 'Vertical With Rain Cap', '5'), ('6', 'Downward-Facing Vent', '6');
INSERT INTO A_STD_UOM (A_STD_UOM_CD, STD_UOM_DESC, EPA_CD) VALUES ('FEET', 'Feet', 'FT'), ('METERS', 'Meters', 'M');
INSERT INTO E_REL_PT_GAS_FLOW_RATE_UOM (E_REL_PT_GAS_FLOW_RATE_UOM_CD, REL_PT_GAS_FLOW_RATE_DESC, CONV_FACTOR, EPA_CD) VALUES
    ('ACFS', 'Actual cubic feet per second', 1, 'ACFS'), ('ACFM', 'Actual cubic feet per minute', 60, 'ACFM');
INSERT INTO E_REL_PT_GAS_VEL_UOM (E_REL_PT_GAS_VEL_UOM_CD, REL_PT_GAS_VEL_UOM_DESC, CONV_FACTOR, EPA_CD) VALUES
    ('FPS', 'Feet per second', 1, 'FPS'), ('FPM', 'Feet per minute', 60, 'FPM');

-- Emission units.
INSERT INTO E_UNIT_TYPE (E_UNIT_TYPE_CD, UNIT_TYPE_DESC, UNIT_GROUP, EPA_CD) VALUES
    ('100', 'Boiler', 'Combustion', '100'), ('140', 'Process Heater', 'Combustion', '140'),
    ('200', 'Storage Tank', 'Storage', '200'), ('999', 'Other', 'Other', '999');
INSERT INTO E_UNIT_DSGN_CAP_UOM (E_UNIT_DSGN_CAP_UOM_CD, UNIT_DSGN_CAP_UOM_DESC, EPA_CD) VALUES
    ('E6BTU/HR', 'Million BTU per hour', 'E6BTU/HR'), ('MW', 'Megawatts', 'MW'), ('HP', 'Horsepower', 'HP'), ('TON/HR', 'Tons per hour', 'TON/HR');
INSERT INTO E_SRC_CLASS (E_SRC_CLASS_CD, DATA_CATG, SHORT_NAME, SCC_LEV_ONE, SCC_LEV_TWO, SCC_LEV_THREE, SCC_LEV_FOUR, EPA_CD) VALUES
    ('10200602', 'Point', 'Industrial Boiler, Natural Gas, 10-100 MMBtu/hr', 'External Combustion Boilers', 'Industrial', 'Natural Gas', '10-100 Million Btu/hr', '10200602'),
    ('10200401', 'Point', 'Industrial Boiler, Residual Oil, No. 6 Oil', 'External Combustion Boilers', 'Industrial', 'Residual Oil', 'No. 6 Oil', '10200401'),
    ('40301101', 'Point', 'Fixed Roof Storage Tank, Gasoline, Breathing Loss', 'Petroleum and Solvent Evaporation', 'Petroleum Product Storage', 'Fixed Roof Tanks', 'Gasoline: Breathing Loss', '40301101');
INSERT INTO E_REG_PGM (E_REG_PGM_CD, REG_PGM_DESC, REG_TYPE, UNIT_REG_IND, PROC_REG_IND, EPA_CD) VALUES
    ('NSPS', 'New Source Performance Standards', 'Federal', true, true, 'NSPS'),
    ('NESHAP', 'National Emission Standards for Hazardous Air Pollutants', 'Federal', true, true, 'NESHAP'),
    ('TITLEV', 'Title V Operating Permit', 'Federal', true, true, 'TITLEV');

-- Control devices.
INSERT INTO E_CTRL_MEAS (E_CTRL_MEAS_CD, CTRL_MEAS_DESC, CTRL_MEAS_TYPE, EPA_CD) VALUES
    ('017', 'Fabric Filter', 'Particulate', '017'), ('010', 'Electrostatic Precipitator', 'Particulate', '010'),
    ('013', 'Wet Scrubber', 'Gas', '013'), ('139', 'Selective Catalytic Reduction', 'Gas', '139');

-- Pollutants.
INSERT INTO E_POLLUTANT (E_POLLUTANT_CD, POLLUTANT_DESC, POLLUTANT_TYPE, EPA_CD) VALUES
    ('CO', 'Carbon Monoxide', 'CAP', 'CO'), ('NOX', 'Nitrogen Oxides', 'CAP', 'NOX'), ('SO2', 'Sulfur Dioxide', 'CAP', 'SO2'),
    ('VOC', 'Volatile Organic Compounds', 'CAP', 'VOC'), ('PM10-PRI', 'PM10 Primary (Filterable + Condensible)', 'CAP', 'PM10-PRI'),
    ('PM25-PRI', 'PM2.5 Primary (Filterable + Condensible)', 'CAP', 'PM25-PRI'), ('NH3', 'Ammonia', 'CAP', 'NH3'),
    ('7439921', 'Lead', 'HAP', '7439921');

-- Throughput and emission calculation.
INSERT INTO E_CALC_PARM_TYPE (E_CALC_PARM_TYPE_CD, CALC_PARM_TYPE_DESC, EPA_CD) VALUES
    ('I', 'Input', 'I'), ('O', 'Output', 'O'), ('E', 'Existing', 'E');
INSERT INTO E_CALC_PARM_UOM (E_CALC_PARM_UOM_CD, CALC_PARM_UOM_DESC, EPA_CD) VALUES
    ('TON', 'Tons', 'TON'), ('LB', 'Pounds', 'LB'), ('E6FT3', 'Million cubic feet', 'E6FT3'),
    ('E3GAL', 'Thousand gallons', 'E3GAL'), ('E6BTU', 'Million BTU', 'E6BTU'), ('HR', 'Hours', 'HR');
INSERT INTO E_CALC_MTRL_TYPE (E_CALC_MTRL_TYPE_CD, CALC_MTRL_TYPE_DESC, EPA_CD) VALUES
    ('NG', 'Natural Gas', 'NG'), ('RO', 'Residual Oil', 'RO'), ('DO', 'Distillate Oil', 'DO'), ('GAS', 'Gasoline', 'GAS'), ('COAL', 'Coal', 'COAL');
INSERT INTO E_EMIS_FCTR_DN_UOM (E_EMIS_FCTR_DN_UOM_CD, EMIS_FCTR_DN_UOM_DESC, EPA_CD) VALUES
    ('TON', 'Tons', 'TON'), ('LB', 'Pounds', 'LB'), ('E6FT3', 'Million cubic feet', 'E6FT3'),
    ('E3GAL', 'Thousand gallons', 'E3GAL'), ('E6BTU', 'Million BTU', 'E6BTU'), ('HR', 'Hours', 'HR');
INSERT INTO E_EMIS_CALC_MTHD (E_EMIS_CALC_MTHD_CD, EMIS_CALC_MTHD_DESC, FACTOR_IND, CTRL_IND, EPA_CD) VALUES
    ('1', 'Continuous Emission Monitoring System', false, false, '1'),
    ('2', 'Engineering Judgment', false, false, '2'),
    ('3', 'Material Balance', false, false, '3'),
    ('4', 'Stack Test (no CEMS)', false, false, '4'),
    ('8', 'USEPA Emission Factor (no Control Efficiency used)', true, false, '8'),
    ('9', 'S/L/T Emission Factor (no Control Efficiency used)', true, false, '9'),
    ('10', 'Site-Specific Emission Factor (no Control Efficiency used)', true, false, '10'),
    ('24', 'USEPA Emission Factor (pre-control) plus Control Efficiency', true, true, '24'),
    ('25', 'S/L/T Emission Factor (pre-control) plus Control Efficiency', true, true, '25'),
    ('26', 'Site-Specific Emission Factor (pre-control) plus Control Efficiency', true, true, '26');
INSERT INTO A_EMIS_FCTR (E_SRC_CLASS_CD, E_POLLUTANT_CD, E_EMIS_CALC_MTHD_CD, E_EMIS_FCTR_DN_UOM_CD, E_EMIS_FCTR_NM_UOM_CD, EMIS_FCTR) VALUES
    ('10200602', 'NOX', '8', 'E6FT3', 'LB', '100'), ('10200602', 'CO', '8', 'E6FT3', 'LB', '84'),
    ('10200602', 'NOX', '24', 'E6FT3', 'LB', '100'), ('10200401', 'SO2', '24', 'E3GAL', 'LB', '157S');

-- Facility and location code lists.
INSERT INTO E_FAC_CATG (E_FAC_CATG_CD, FAC_CATG_NAME, FAC_CATG_DESC, EPA_CD) VALUES
    ('MAJOR', 'Major', 'Major source', 'MAJOR'), ('SM', 'Synthetic Minor', 'Synthetic minor source', 'SM'),
    ('MINOR', 'Minor', 'Minor source', 'MINOR');
INSERT INTO E_NAICS (E_NAICS_CD, NAICS_DESC, EPA_CD) VALUES
    ('221112', 'Fossil Fuel Electric Power Generation', '221112'), ('324110', 'Petroleum Refineries', '324110'),
    ('327310', 'Cement Manufacturing', '327310'), ('562212', 'Solid Waste Landfill', '562212');
INSERT INTO E_HORZ_COLL_MTHD (E_HORZ_COLL_MTHD_CD, HORZ_COLL_MTHD_DESC, EPA_CD) VALUES
    ('001', 'Address Matching-House Number', '001'), ('016', 'GPS Code (Pseudo Range) Standard Position', '016'),
    ('027', 'Interpolation-Map', '027');
INSERT INTO E_HORZ_REF_DATUM (E_HORZ_REF_DATUM_CD, HORZ_REF_DATUM_DESC, EPA_CD) VALUES
    ('001', 'North American Datum of 1927', '001'), ('002', 'North American Datum of 1983', '002'),
    ('003', 'World Geodetic System of 1984', '003');
INSERT INTO E_GEO_REF_PT (E_GEO_REF_PT_CD, GEO_REF_PT_DESC, EPA_CD) VALUES
    ('101', 'Entrance Point of a Facility or Station', '101'), ('102', 'Center of a Facility or Station', '102');
INSERT INTO E_ST_CNTY_FIPS (E_ST_CNTY_FIPS_CD, FIPS_ST_CD, FIPS_CNTY_CD, CNTY_NAME, CNTY_TYPE, POST_ST_CD, EPA_CD) VALUES
    ('01001', '01', '001', 'Autauga', 'County', 'AL', '01001'), ('01003', '01', '003', 'Baldwin', 'County', 'AL', '01003'),
    ('01073', '01', '073', 'Jefferson', 'County', 'AL', '01073'), ('01097', '01', '097', 'Mobile', 'County', 'AL', '01097'),
    ('01101', '01', '101', 'Montgomery', 'County', 'AL', '01101');
INSERT INTO A_ST_CD (A_ST_CD, ST_NAME) VALUES
    ('AL', 'Alabama'), ('AK', 'Alaska'), ('AZ', 'Arizona'), ('AR', 'Arkansas'), ('CA', 'California'), ('CO', 'Colorado'),
    ('CT', 'Connecticut'), ('DE', 'Delaware'), ('DC', 'District of Columbia'), ('FL', 'Florida'), ('GA', 'Georgia'),
    ('HI', 'Hawaii'), ('ID', 'Idaho'), ('IL', 'Illinois'), ('IN', 'Indiana'), ('IA', 'Iowa'), ('KS', 'Kansas'),
    ('KY', 'Kentucky'), ('LA', 'Louisiana'), ('ME', 'Maine'), ('MD', 'Maryland'), ('MA', 'Massachusetts'),
    ('MI', 'Michigan'), ('MN', 'Minnesota'), ('MS', 'Mississippi'), ('MO', 'Missouri'), ('MT', 'Montana'),
    ('NE', 'Nebraska'), ('NV', 'Nevada'), ('NH', 'New Hampshire'), ('NJ', 'New Jersey'), ('NM', 'New Mexico'),
    ('NY', 'New York'), ('NC', 'North Carolina'), ('ND', 'North Dakota'), ('OH', 'Ohio'), ('OK', 'Oklahoma'),
    ('OR', 'Oregon'), ('PA', 'Pennsylvania'), ('RI', 'Rhode Island'), ('SC', 'South Carolina'), ('SD', 'South Dakota'),
    ('TN', 'Tennessee'), ('TX', 'Texas'), ('UT', 'Utah'), ('VT', 'Vermont'), ('VA', 'Virginia'), ('WA', 'Washington'),
    ('WV', 'West Virginia'), ('WI', 'Wisconsin'), ('WY', 'Wyoming');

-- The agency administrator admin@eltatra.local, with every agency role (FAC_SITE_ID NULL: agency-wide).
INSERT INTO SEC_USER (USER_NAME, USER_STAT, USER_TYPE, USER_FULL_NAME, USER_TITLE, USER_ORG, VERF_ELEC_SIG_IND, FAILED_PW_COUNT, FAILED_SEC_ANS_COUNT)
VALUES ('admin@eltatra.local', 'Active', 'Agency', 'Agency Administrator', 'Administrator', 'State Agency', false, 0, 0);
INSERT INTO SEC_USER_CNTCT (SEC_USER_ID, CNTCT_MTHD_TYPE, CNTCT_VAL, SEQ_NUM)
SELECT SEC_USER_ID, 'Email', USER_NAME, 0 FROM SEC_USER WHERE USER_NAME = 'admin@eltatra.local';
INSERT INTO SEC_USER_ROLE (FAC_SITE_ID, SEC_USER_ID, ROLE_NAME)
SELECT NULL, u.SEC_USER_ID, r.ROLE_NAME FROM SEC_USER u,
       (VALUES ('AgencyAdmin'), ('AgencyEditor'), ('AgencyAcceptor'), ('AgencySubmitter'), ('AgencyViewer')) r (ROLE_NAME)
 WHERE u.USER_NAME = 'admin@eltatra.local';
-- The password is Eltatra-Admin1; the value is EncryptionUtility.OneWayHash of it (hex SHA-256).
INSERT INTO SEC_USER_PW (SEC_USER_ID, SEC_USER_PW_TXT, END_DATE)
SELECT SEC_USER_ID, '1768e0b4479750d2061f5d518fbf6a3f575ddf101ee839228f6f9a457870b669', NULL FROM SEC_USER WHERE USER_NAME = 'admin@eltatra.local';
